/*
 * Makes a prop a one-shot target that can be selected by touch until its first hit. That hit swaps
 * its own mesh and materials to the damage model, counts a destruct kill, floats the damage
 * number, drops loot, toggles two optional objects and removes its colliders. UpdateModel copies
 * the shared mesh and materials of NormalModel or DamageModel onto this object's own MeshFilter
 * and MeshRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Destructable : MonoBehaviour
{
    public GameObject NormalModel;
    public GameObject DamageModel;
    public GameObject EnableOnDamage;
    public GameObject DisableOnDamage;

    public bool ShowDamageModel = false;

    public LootTable Drops;

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Drops");
        // Clears any inspector value so every instance starts intact.
        ShowDamageModel = false;
        UpdateModel();
    }

    void OnInputTouched()
    {
        // A damaged prop no longer becomes a target when touched.
        if (!ShowDamageModel)
        {
            Game.Instance.OnTargetSelected(gameObject, true);
        }
    }

    Mesh GetModelMesh(GameObject Model)
    {
        Mesh ResultMesh = null;
        if (Model)
        {
            MeshFilter MeshComp = Model.GetComponent<MeshFilter>();
            if (MeshComp)
            {
                ResultMesh = MeshComp.sharedMesh;
            }
        }
        return ResultMesh;
    }

    Material[] GetModelMats(GameObject Model)
    {
        Material[] ResultMats = null;
        if (Model)
        {
            MeshRenderer MeshComp = Model.GetComponent<MeshRenderer>();
            if (MeshComp)
            {
                ResultMats = MeshComp.sharedMaterials;
            }
        }
        return ResultMats;
    }

    public void UpdateModel()
    {
        // A null model, or one lacking the component, assigns null.
        GameObject Model = (ShowDamageModel) ? DamageModel : NormalModel;

        GetComponent<MeshFilter>().sharedMesh = GetModelMesh(Model);
        GetComponent<MeshRenderer>().sharedMaterials = GetModelMats(Model);
    }

    public void TakeDamage(Game.DamageInfo Info)
    {
        // Only the first hit has an effect; later hits find ShowDamageModel already set.
        if (!ShowDamageModel)
        {
            int LastHealth = Info.Damage;

            // Show damage model
            ShowDamageModel = true;
            UpdateModel();

            Game.Instance.DestructKilled++;

            Game.Instance.OnTargetDeselected(gameObject);

            Game.Instance.ShowFloatText(LastHealth.ToString(), transform.position, Color.yellow, 1);

            if (Drops)
            {
                Drops.DropLootAt(transform, null);
            }

            if (DisableOnDamage)
            {
                DisableOnDamage.SetActive(false);
            }

            if (EnableOnDamage)
            {
                EnableOnDamage.SetActive(true);
            }

            // Disable all collisions
            Collider[] Cs = GetComponents<Collider>();
            // Destroying the colliders keeps physics queries and triggers from finding the wreck.
            foreach (Collider C in Cs)
            {
                Destroy(C);
            }
        }
    }
}
