/*
 * Deactivates its own object Delay seconds after each time it is enabled.
 */
using UnityEngine;
using System.Collections;

public class DeactivateSelf : MonoBehaviour
{
    public float Delay;

    void OnEnable()
    {
        StartCoroutine(DeactivateCR());
    }

    IEnumerator DeactivateCR()
    {
        yield return new WaitForSeconds(Delay);
        gameObject.SetActive(false);
    }
}
