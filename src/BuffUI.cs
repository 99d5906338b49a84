/*
 * Each frame, copies the item's cooldown fraction into the cooldown sprite's fill amount, but only
 * when both are assigned.
 */
using UnityEngine;

public class BuffUI : MonoBehaviour {

    public UISprite BuffIcon;
    public UISprite Cooldown;

    public InventoryItem InvItem { get; set; }

    void Update() {
        if (InvItem && Cooldown) {
            Cooldown.fillAmount = InvItem.CooldownPct;
        }
    }
}
