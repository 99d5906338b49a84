/*
 * Drives a snowstorm that swells and eases over a RampDuration cycle. Start spawns the scrolling
 * cards and a particle system parented to the main camera, and it precomputes per-second rates.
 * LateUpdate uses a PingPong time to set scroll speed, card tint alpha and particle emission
 * together. StormStrength, CurrentScrollSpeed, AlphaValue and ParticleCount are public but hidden,
 * and they expose the current storm level each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnowstormManager : MonoBehaviour {
	List<Renderer> RendereresCards;
	private int materialIndex = 0;
	public bool RightToLeft = true;
	private string textureName = "_MainTex";
	private float SpeedValueScaler = 1000.0f;
	public float MinSpeed;
	public float MaxSpeed;
	public float RampDuration;
	[HideInInspector]
	public float CurrentScrollSpeed;
	private float ScrollUpdateCalc;
	
	[Range(0.0f,255.0f)]
	public float MinAlpha;
	[Range(0.0f,255.0f)]
	public float MaxAlpha;
	[HideInInspector]
	public float AlphaValue;
	private float AlphaUpdateCalc;
	
	//Particle System
	public GameObject CardsPrefab;
	public GameObject ParticleSystemPrefab;
	List<ParticleSystem> SnowPSS;
	
	[Range(0.0f,100.0f)]
	public float MinParticles;
	[Range(0.0f,100.0f)]
	public float MaxParticles;
	[HideInInspector]
	public float ParticleCount;
	private float ParticleUpdateCalc;
	[HideInInspector]
	public float StormStrength;
	

	//GameObjects
	GameObject Cards;
	GameObject SnowParticleSystem;
	
	Vector2 uvOffset = Vector2.zero;
	// Use this for initialization
	void Start () {
		Cards = (GameObject)Instantiate(CardsPrefab);
		SnowParticleSystem = (GameObject)Instantiate(ParticleSystemPrefab);
		// Parenting to the camera keeps the snow around the view wherever the camera moves.
		SnowParticleSystem.transform.parent = Camera.main.transform;
		RendereresCards = new List<Renderer>(Cards.GetComponentsInChildren<Renderer>() );
		
		SnowPSS = new List<ParticleSystem>(SnowParticleSystem.GetComponentsInChildren<ParticleSystem>() );
		
		// These are rates per second of ramp time, so LateUpdate only has to multiply.
		// MinParticles 20, MaxParticles 80 and RampDuration 30 give 2 per second.
		ScrollUpdateCalc = (MaxSpeed - MinSpeed ) / RampDuration;
		AlphaUpdateCalc = (MaxAlpha - MinAlpha ) / RampDuration;
		ParticleUpdateCalc = (MaxParticles - MinParticles ) / RampDuration;
		
		//Messy :(
		if(Cards.transform.localPosition != Vector3.zero)
		{
			// This places the cards at the origin with no rotation and unit scale when the prefab
			// carried a position offset.
			Cards.transform.localPosition = Vector3.zero;
			Cards.transform.localRotation = Quaternion.identity;
			Cards.transform.localScale = Vector3.one;
		}
		
		if(SnowParticleSystem.transform.localPosition != Vector3.zero ||
		   SnowParticleSystem.transform.localRotation != Quaternion.identity ||
		   SnowParticleSystem.transform.localScale != Vector3.zero)
		{
			// The particle system is set to zero offset, no rotation and unit scale relative to
			// the camera it was just parented to.
			SnowParticleSystem.transform.localPosition = Vector3.zero;
			SnowParticleSystem.transform.localRotation = Quaternion.identity;
			SnowParticleSystem.transform.localScale = Vector3.one;
		}
	}
	
	void LateUpdate() 
	{
		float RampTime = Mathf.PingPong(Time.time, RampDuration);
		// StormStrength is the ramp percentage from 0 to 100, rounded. At RampTime 15 of 30 it is
		// 50.
		StormStrength = Mathf.Round((RampTime / RampDuration) * 100.0f); 
		CurrentScrollSpeed = ((RampTime) * ScrollUpdateCalc) + MinSpeed;
		AlphaValue = ((RampTime) * AlphaUpdateCalc) + MinAlpha;
		// ParticleCount is a 0..1 fraction. With 20 and 80 over 30 s, at RampTime 15 it is
		// (15*2+20)/100 = 0.5.
		ParticleCount = ((RampTime) * ParticleUpdateCalc + MinParticles) / 100;
		Vector2 uvAnimationRate = Vector2.zero;
		
		if(RightToLeft)
		{
			uvAnimationRate = new Vector2(-(CurrentScrollSpeed / SpeedValueScaler), 0.0f);
		}
		else
		{
			uvAnimationRate = new Vector2(CurrentScrollSpeed / SpeedValueScaler, 0.0f);
			
		}
		
		// One uvOffset is shared by every card, so all the cards scroll in step.
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		foreach(Renderer ren in RendereresCards)
		{
			if(ren.renderer.enabled )
			{
				ren.renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
				// Alpha is on a 0..255 scale here, so it is divided by 255 to build the Color, and
				// the existing RGB is kept.
				ren.renderer.material.SetColor("_TintColor",new Color(ren.renderer.material.GetColor("_TintColor").r,			                                                  ren.renderer.material.GetColor("_TintColor").g,
				                                                      ren.renderer.material.GetColor("_TintColor").b,
				                                                      AlphaValue/255.0f) );
			}
		}
		foreach(ParticleSystem particleSys in SnowPSS)
		{
			// Emission is a fraction of each system's own maxParticles. For example, 0.5 of 1000
			// gives 500 particles per second.
			particleSys.emissionRate = ParticleCount * particleSys.maxParticles;
		}

	}
}
