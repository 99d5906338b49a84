/*
 * Sets the render queue on every child renderer. Each renderer's first material gets Queue, and
 * then Queues overrides materials by index as far as both arrays reach. A non-empty Queues
 * therefore also replaces Queue on the first material.
 */
using UnityEngine;
using System.Collections;

public class SetRenderQueue : MonoBehaviour {

	public int[] Queues;
	public int Queue = 1;
	// Use this for initialization
	void Start () {

		Renderer[] Renderers = GetComponentsInChildren<Renderer>();

		foreach(Renderer ren in Renderers)
		{
			ren.material.renderQueue = Queue;

			for(int i = 0; i < Queues.Length && i < ren.materials.Length; ++i)
			{
				ren.materials[i].renderQueue = Queues[i];
			}
		}
	
	}
}
