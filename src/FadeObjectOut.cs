/*
 * After FadeOutAfter seconds, fades the alpha of all child renderers from 1 to 0 over
 * FadeOutDuration, then destroys the object; FadeOutOnAwake starts this automatically.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class FadeObjectOut : MonoBehaviour {
	public bool FadeOutOnAwake = false;
	public float FadeOutAfter = 3.0f;
	public float FadeOutDuration = 3.0f;

	List<Renderer> RenList = new List<Renderer>();

	private void Start(){
		RenList.AddRange(GetComponentsInChildren<Renderer>());
		if (FadeOutOnAwake){
			FadeOut();
		}
	}

	public void FadeOut(Material Mat = null){
		if (Mat){
			StartCoroutine(FadeObjectsOut(Mat));
		} else {
			StartCoroutine(FadeObjectsOut());
		}
	}

	private IEnumerator FadeObjectsOut(Material Mat = null){
		yield return new WaitForSeconds(FadeOutAfter);

		float Delay = FadeOutDuration;
		float Alpha = 1.0f;
		while(Delay > 0){
			// Alpha falls linearly with remaining time: with a 3 s duration and 1.5 s left, alpha
			// is 0.5.
			Alpha = (float)Delay / (float)FadeOutDuration;
			foreach (Renderer ren in RenList){
				if (Mat){
					// An optional material is assigned every frame before its color is faded.
					ren.material = Mat;
				}
				if (ren.enabled && ren.material.HasProperty("_Color")){
					Color TempColor = ren.material.color;
					TempColor.a = Alpha;
					ren.material.color = TempColor;
				}
			}

			Delay = Mathf.Max(0,Delay - Time.deltaTime);
			yield return null;
		}
		Destroy(gameObject);
	}
}
