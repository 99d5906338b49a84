/*
 * Scrolls a texture on one material of the renderer by adding uvAnimationRate per second to an
 * offset.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour {

    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";

    Vector2 uvOffset = Vector2.zero;
    
    void LateUpdate() 
    {
        uvOffset += ( uvAnimationRate * Time.deltaTime );
        // The offset keeps growing while the renderer is disabled.
        if( renderer.enabled )
        {
								renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
        }
    }
}
