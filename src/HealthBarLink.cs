/*
 * Spawns a health bar from a prefab, keeps the last spawned instance and destroys it when this
 * component is destroyed.
 */
using UnityEngine;

public class HealthBarLink : MonoBehaviour
{
    public GameObject   HealthBarObj;

    public GameObject SpawnBarObj(GameObject Prefab)
    {
        HealthBarObj = Instantiate(Prefab) as GameObject;
        return HealthBarObj;
    }
    
    void OnDestroy()
    {
        if (HealthBarObj)
        {
            Destroy(HealthBarObj);
        }
    }
}
