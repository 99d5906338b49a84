/*
 * Shows or hides the character's model pieces to match equipped items, with a per-slot preview
 * overriding the saved equipment. PreviewItem and ClearPreviewItem record item UIDs by slot, and
 * GetEquipSlot prefers a non-empty preview before falling back to GameSave. UpdatePreview runs at
 * Start and after each pickup. It sorts Models into enable and disable lists, then hands them to
 * the SwapModels coroutine, which plays equip effects, waits for the longest ModelDelay and
 * toggles the objects. Only one swap is kept: a new UpdatePreview stops any pending one first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class EquipModels : MonoBehaviour {
	[Serializable]
	public class ModelDatum {
		public GameObject ModelObj;
		public InventoryItem ModelItem;
		public GameObject EquipEffect;
		public float ModelDelay;
	}

    public List<ModelDatum> Models = new List<ModelDatum>();

    /// <summary>
    /// Slot to previewed item UID. An empty string marks a cleared preview, which GetEquipSlot and
    /// HasEquipSlotPreview treat as no preview.
    /// </summary>
    private Dictionary<InventoryItem.EquipmentType, string> PreviewSlots = new Dictionary<InventoryItem.EquipmentType, string>();

    /// <summary>
    /// Handle of the running SwapModels coroutine, kept so a later UpdatePreview can stop it before
    /// its delayed toggles happen.
    /// </summary>
    private Coroutine SwapRoutine;

	private void Start(){
		Game.Instance.OnItemPickup += OnItemPickup;
        // False here so no equip effects play for the initial state.
        UpdatePreview(false);
	}

	private void OnItemPickup(InventoryItem Item){
        UpdatePreview();
	}

    public void ClearPreviewItem(InventoryItem Item)
    {
        // Clearing keeps the key and only blanks the UID. Models do not change until UpdatePreview
        // is called.
        if (Item && PreviewSlots.ContainsKey(Item.EquipmentSlot))
        {
            PreviewSlots[Item.EquipmentSlot] = string.Empty;
        }
    }

    public void PreviewItem(InventoryItem Item)
    {
        if (Item)
        {
            if (PreviewSlots.ContainsKey(Item.EquipmentSlot))
            {
                PreviewSlots[Item.EquipmentSlot] = Item.UID;
            }
            else
            {
                PreviewSlots.Add(Item.EquipmentSlot, Item.UID);
            }
        }
    }

    private bool HasEquipSlotPreview(InventoryItem.EquipmentType Slot)
    {
        return PreviewSlots.ContainsKey(Slot) && !string.IsNullOrEmpty(PreviewSlots[Slot]);
    }

    public string GetEquipSlot(InventoryItem.EquipmentType Slot)
    {
        string Result = string.Empty;
        if (PreviewSlots.ContainsKey(Slot))
        {
            Result = PreviewSlots[Slot];
        }

        if (string.IsNullOrEmpty(Result))
        {
            Result = GameSave.Instance.GetEquipSlot(Slot);
        }

        return Result;
    }

    public void UpdatePreview(bool ShowEffect = true)
    {
        List<ModelDatum> AddModels = new List<ModelDatum>();
        List<ModelDatum> DisableModels = new List<ModelDatum>();

        float ModelDelay = 0.0f;

        // Previewing chest, tabard or belt hides the outfit model so individual armor pieces can
        // be seen.
        bool ShouldHideArmor = HasEquipSlotPreview(InventoryItem.EquipmentType.Chest) || HasEquipSlotPreview(InventoryItem.EquipmentType.Tabard) || HasEquipSlotPreview(InventoryItem.EquipmentType.Belt);
        int OutfitIndex = -1;

        string OutfitID = GetEquipSlot(InventoryItem.EquipmentType.Outfit);
        bool PreviewOutfit = HasEquipSlotPreview(InventoryItem.EquipmentType.Outfit);
        // Reads saved equipment only, so a previewed outfit does not count here.
        bool HasOutfit = !string.IsNullOrEmpty(GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Outfit));

        for (int i = 0; i < Models.Count; ++i)
        {
            if (Models[i].ModelObj && Models[i].ModelItem)
            {
                InventoryItem FoundItem = Game.Instance.GetInventoryItem(Models[i].ModelItem.UID);
                if (FoundItem)
                {
                    // The outfit's model is held back and decided after the loop from
                    // ShouldHideArmor.
                    if (FoundItem.UID == OutfitID)
                    {
                        OutfitIndex = i;
                        continue;
                    }

                    bool EquippedItem = FoundItem.UID == GetEquipSlot(FoundItem.EquipmentSlot);
                    // A piece shows only when it is the equipped or previewed item for its slot
                    // and no outfit is previewed, and either armor is previewed or no outfit is
                    // saved. Example: with a saved outfit and a chest preview, the chest shows.
                    // With a saved outfit and no preview, the pieces hide.
                    if (EquippedItem && (
                        ShouldHideArmor && !PreviewOutfit || 
                        !HasOutfit && !PreviewOutfit
                        ))
                    {
                        AddModels.Add(Models[i]);
                        ModelDelay = Mathf.Max(ModelDelay, Models[i].ModelDelay);
                    }
                    else
                    {
                        DisableModels.Add(Models[i]);
                    }
                }
                else if (Models[i].ModelObj.activeSelf)
                {
                    DisableModels.Add(Models[i]);
                }
            }
        }

        if (OutfitIndex != -1)
        {
            if (ShouldHideArmor)
            {
                DisableModels.Add(Models[OutfitIndex]);
            }
            else
            {
                AddModels.Add(Models[OutfitIndex]);
            }
        }

        if (SwapRoutine != null)
        {
            StopCoroutine(SwapRoutine);
            SwapRoutine = null;
        }

        // If both lists are empty, no coroutine starts; any earlier swap has already been stopped
        // above.
        if (AddModels.Count > 0 || DisableModels.Count > 0)
        {
            SwapRoutine = StartCoroutine(SwapModels(AddModels, DisableModels, ModelDelay, ShowEffect));
        }
    }

    /// <summary>
    /// Effects restart at once by being toggled off then on. Model changes wait for the delay, and
    /// disables run before enables.
    /// </summary>
    private IEnumerator SwapModels(List<ModelDatum> EnableList, List<ModelDatum> DisableList, float ModelDelay, bool ShowEffect)
    {
        if (ShowEffect)
        {
            foreach (ModelDatum Datum in EnableList)
            {
                if (Datum.EquipEffect)
                {
                    Datum.EquipEffect.SetActive(false);
                    Datum.EquipEffect.SetActive(true);
                }
            }
        }

        if (ModelDelay > 0.0f)
        {
            yield return new WaitForSeconds(ModelDelay);
        }

        foreach (ModelDatum Datum in DisableList)
        {
            Datum.ModelObj.SetActive(false);
        }
        foreach (ModelDatum Datum in EnableList)
        {
            Datum.ModelObj.SetActive(true);
        }
    }
}
