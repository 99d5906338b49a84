/*
 * Scrolls one material's texture sideways. Its speed and tint alpha ramp back and forth between
 * their minimum and maximum over RampDuration seconds.
 */
using UnityEngine;

public class SnowStormScroller : MonoBehaviour {

private int materialIndex = 0;
	public bool RightToLeft = true;
	private string textureName = "_MainTex";
	private float ValueScaler = 1000.0f;
	public float MinSpeed;
	public float MaxSpeed;
	public float RampDuration;
	private float CurrentScrollSpeed;
	[Range(0.0f,1.0f)]
	public float MinAlpha;
	[Range(0.0f,1.0f)]
	public float MaxAlpha;
	private float AlphaValue;
	Vector2 uvOffset = Vector2.zero;
	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate() 
	{
		// PingPong makes RampTime climb from 0 to RampDuration and fall back, so speed and alpha
		// move linearly together. MinSpeed 100, MaxSpeed 300 and RampDuration 10 at RampTime 5
		// give 200.
		float RampTime = Mathf.PingPong(Time.time, RampDuration);
		CurrentScrollSpeed = ((RampTime) * ((MaxSpeed-MinSpeed) / RampDuration)) + MinSpeed;
		AlphaValue = ((RampTime) * ((MaxAlpha-MinAlpha) / RampDuration)) + MinAlpha;
		Vector2 uvAnimationRate = Vector2.zero;

		if(RightToLeft)
		{
			 // Speed is divided by ValueScaler, so a speed of 200 scrolls 0.2 UV per second.
			 // RightToLeft only flips the sign.
			 uvAnimationRate = new Vector2(-CurrentScrollSpeed / ValueScaler, 0.0f);
		}
		else
		{
			 uvAnimationRate = new Vector2(CurrentScrollSpeed / ValueScaler, 0.0f);

		}
		
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if( renderer.enabled )
		{
			renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
			// Only alpha changes, and the tint's existing RGB is read back and kept. Alpha is on a
			// 0..1 scale here.
			renderer.material.SetColor("_TintColor",new Color(renderer.material.GetColor("_TintColor").r,
			                                                  renderer.material.GetColor("_TintColor").g,
			                                                  renderer.material.GetColor("_TintColor").b,
			                                                 	AlphaValue) );
		}
	}
}
