/*
 * When an object with EnemyAI enters this trigger, every skinned mesh under it switches to the
 * outline shader, with a white outline colour and zero outline width.
 */
using UnityEngine;

using System.Collections.Generic;
public class BehindCastleMaterialSwap : MonoBehaviour 
{
	void OnTriggerEnter( Collider Other )
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if( Enemy )
		{
			List<SkinnedMeshRenderer> RendList = new List<SkinnedMeshRenderer>( Other.GetComponentsInChildren<SkinnedMeshRenderer>() );
			foreach( SkinnedMeshRenderer SkinRend in RendList )
			{
				if( SkinRend )
				{
					SkinRend.material.shader = Shader.Find( "Custom/CutoutBumpSpecOutline" );
					SkinRend.material.SetColor( "_OutlineColor", Color.white );
					SkinRend.material.SetFloat( "_Outline", 0.0f );
				}
			}
		}
	}
}
