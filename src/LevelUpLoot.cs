using UnityEngine;

public class LevelUpLoot : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Registers this transform with Game as the anchor for level-up loot.
        Game.Instance.LevelUpLootTrans = transform;
    }

}
