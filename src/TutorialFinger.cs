/*
 * Drives a tutorial pointer object that sets its label text and uses helper components to follow a
 * target, hold a fixed rotation or move along a named child spline. Each helper is looked up on
 * first use and cached. Activating the pointer also plays its particle children on real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TutorialFinger : MonoBehaviour 
{
    #region Props & Misc.
	public FollowTarget FollowComp { get; private set; }
	public MoveOnSpline MoveComp { get; private set; }

	// UI Stuff
	public GameObject FingerTip;
	public GameObject TutorialLabel;
	public GameObject TutorialPopup;	
	public UISprite TutorialSprite;	
	public GameObject CenterAnchor;
	
	public GameObject FingerParticles;
	
	public Transform PopPosA;
	public Transform PopPosB;
	
    public GameObject HeadObject;

	public GameObject GabeuscusHead;
	public GameObject GryphonHead;
	public GameObject ShopKeeperHead;
	public GameObject LorlanixHead;
	public GameObject WhiteWizardHead;
	
	public UIDialog ModalDialog;
	
    private RotationFixed RotFixed = null;
    #endregion

    /// <summary>
    /// The coroutine is started only after SetActive(true), because Unity cannot start coroutines
    /// on an inactive object.
    /// </summary>
    public void SetActive(bool State)
    {
        gameObject.SetActive(State);
		if(State)
		{
			StartCoroutine(RealTimeParticles(FingerParticles));
		}
    }

    public void SetRotation(float Rot)
    {
        // The lookup repeats only while the field is still null; after a hit the cached component
        // is reused.
        RotFixed = RotFixed ?? GetComponentInChildren<RotationFixed>();
        RotFixed.SetFixedRotation(new Vector3(0, 0, Rot));
    }

    public void SetFollowTarget2D(GameObject Target)
    {
        FollowComp = FollowComp ?? FollowTarget.EnsureFollowTarget(gameObject);
        // The cached FollowComp is not passed on; the static call works from gameObject directly.
        FollowTarget.SetFollowTarget2D(gameObject, Target, false);
    }

    public void SetFollowTarget3D(GameObject Target)
    {
        FollowComp = FollowComp ?? FollowTarget.EnsureFollowTarget(gameObject);
        FollowTarget.SetFollowTarget3D(gameObject, Target, false);
    }

    public void SetSpline(string Name, float Speed, float ElapsedTime = 0f, WrapMode Wrap = WrapMode.Loop)
    {
        MoveComp = MoveComp ?? GetComponentInChildren<MoveOnSpline>();
        // Only direct children are searched, by exact name; if several children share the name,
        // each matching spline is passed to SetSpline in turn.
        foreach (Transform Child in transform)
        {
            if (Child.gameObject.name == Name)
            {
                Spline ChildSpline = Child.GetComponent<Spline>();
                if (ChildSpline)
                {
                    MoveComp.SetSpline(ChildSpline, 0, Speed, ElapsedTime, Wrap);
                }
            }
        }
    }

    public void SetTutorialMsg(string Text)
    {
        TutorialLabel.GetComponent<UILabel>().text = Text;
    }
	/// <summary>
	/// Advances the particle systems by hand using realtimeSinceStartup, so they move by real
	/// elapsed time whatever Time.timeScale is.
	/// </summary>
	private IEnumerator RealTimeParticles(GameObject GameObj)
	{
		var LastRealTime = Time.realtimeSinceStartup;
		
		if(GameObj)
		{
			var ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>();
			int NumAlive = 0;
			do
			{
				yield return null;
								
				var RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
				LastRealTime = Time.realtimeSinceStartup;
				
				NumAlive = 0;
				foreach (var PS in ParticleSystems)
				{
					if(PS)
					{
						// A system counts as alive while it has particles or has not reached its
						// duration; the loop ends on the first frame in which none qualify.
						if(PS.particleCount > 0 || PS.time < PS.duration)
						{
							// With restart false, Simulate continues from the current state by the
							// real frame time, for example about 0.016 s at 60 frames per second.
							PS.Simulate(RealDeltaTime, false, false);
							NumAlive++;
						}
					}
				}
			}
			while(NumAlive > 0);
		}
	}
}
