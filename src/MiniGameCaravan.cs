/*
 * Runs the player's caravan along splines. At Start it registers itself and its danger rings with
 * MiniGame. On each new spline it enables a random set of ambushes, picks a random conversation
 * and walks. At a spline's end it places one choice marker per branch and stops, and touching a
 * marker moves it onto that branch. While it moves, LateUpdate plays each dialogue line whose
 * spline position was passed since the previous frame. SetAmbushed stops it for an ambush and,
 * once cleared, waits for the driver animation before resuming. SetWalk keeps the animators, horse
 * sound loop and camera distance matched to whether it is walking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniGameCaravan : MoveOnSpline
{
	public GameObject ChooseDirPrefab;
	public Animator GabeAnim;
	public Animator GryphAnim;
	public Animator HorseAnim;
	public Animator WagonAnim;
	public GameObject SelectionObject;

	public GameObject HammerProjPrefab;
	public Transform HammerParentTrans;
	public GameObject HammerStunEffect;
	public GameObject HammerStunEnemyPrefab;

	public GameObject TrebExplosionPrefab;
	public GameObject TrebProjPrefab;
	public Transform TrebParentTrans;

	public GameObject DangerRing;
	public MiniGameDangerRing DangerRingInner;
	public MiniGameDangerRing DangerRingOuter;

	public float CameraDistMoving = 40f;
	public float CameraDistStopped = 20f;
	public string HorseSoundLoopID = "HorseCarrigeLoop";

	// Private
	private AudioObject HorseAudioObj;
	/// <summary>
	/// Pool of choice markers kept across path ends. New ones are created only when a split has
	/// more branches than the pool holds.
	/// </summary>
	private List<GameObject> ChooseObjs = new List<GameObject>();
	private bool Ambushed;
	/// <summary>
	/// The ElapsedTime seen in the previous LateUpdate. Dialogue fires for positions in the range
	/// (LastElapsedTime, ElapsedTime].
	/// </summary>
	private float LastElapsedTime;
	
	private MiniGameConversation Convo;


	// Refs
	private MiniGameCamera Cam;



	// Use this for initialization
	void Start ()
	{
		// Other mini-game code reaches the caravan, its rings and its selection object through
		// these singletons.
		Game.Instance.SelectionObject = SelectionObject;
		MiniGame.Instance.Caravan = this;
		MiniGame.Instance.DangerRing = DangerRing;
		MiniGame.Instance.DangerRingInner = DangerRingInner;
		MiniGame.Instance.DangerRingOuter = DangerRingOuter;
		// Saves a checkpoint of the starting state.
		MiniGame.Instance.SaveCheckPoint();

		MiniGameTouchEvents touchEvents = Camera.main.GetComponent<MiniGameTouchEvents>();
		if(touchEvents)
		{
			touchEvents.OnInputTouched += OnTouchedObject;
		}


		// SetWalk uses Cam without a null check, so the main camera needs a MiniGameCamera
		// component.
		Cam = Camera.main.GetComponent<MiniGameCamera>();
	}



	void LateUpdate()
	{
		// Scans only when the position has changed, so a paused caravan does not replay lines.
		if (ElapsedTime != LastElapsedTime)
		{
			if (Convo)
			{
				for (int Idx=0; Idx<Convo.DialogList.Count; ++Idx)
				{
					float SplinePos = Convo.DialogList[Idx].SplinePos;
					// The lower bound is exclusive and the upper bound inclusive, so each line
					// plays once. For example, moving from 0.2 to 0.25 plays a line at 0.25, and
					// the next move from 0.25 to 0.3 does not replay it.
					if (SplinePos > LastElapsedTime && SplinePos <= ElapsedTime)
					{
						AudioController.Play(Convo.DialogList[Idx].SoundID);
					}
				}
			}

			LastElapsedTime = ElapsedTime;
		}
	}



	 // Private Functions
	void GetRandomConversation()
	{
		Convo = null;
		if (Spline)
		{
			MiniGameConversation[] AllConvo = Spline.GetComponents<MiniGameConversation>();
			if (AllConvo != null && AllConvo.Length > 0)
			{
				Convo = AllConvo[Random.Range(0, AllConvo.Length)];
			}
		}
	}



	// Virtual Functions
	protected override void OnSplineChanged()
	{
		// Stops the current loop so that SetWalk(true) below starts a fresh one, because SetWalk
		// only plays a loop when HorseAudioObj is null.
		if (HorseAudioObj)
		{
			HorseAudioObj.Stop();
			HorseAudioObj = null;
		}


		// Resets the position to the new spline's start, so lines before the entry point do not
		// fire on the first frame.
		LastElapsedTime = ElapsedTime;
		MiniGameAmbush.EnableRandomAmbush(Spline);
		GetRandomConversation();
		MiniGameLorlanixTrigger.MoveCastleTo(Spline);
		SetWalk(true);
	}
	protected override void OnPauseMoving()
	{
		SetWalk(!PauseMovement);
	}
	protected override void OnReachedEnd()
	{
		MiniGamePathSplit PathSplit = Spline ? Spline.GetComponent<MiniGamePathSplit>() : null;
		if (PathSplit && ChooseDirPrefab)
		{
			for (int Idx=0; Idx<PathSplit.PathSplits.Length; ++Idx)
			{
				// Reuses the pooled marker at this index if there is one, otherwise creates a new
				// marker from the prefab.
				GameObject ChooseObj = Idx < ChooseObjs.Count ? ChooseObjs[Idx] : Instantiate(ChooseDirPrefab) as GameObject;
				if (ChooseObj)
				{
					if (!ChooseObjs.Contains(ChooseObj))
					{
						ChooseObjs.Add(ChooseObj);
					}
					ChooseObj.SetActive(true);
					// Places the marker ChooseDirDist along its branch and links the marker to
					// that branch spline.
					PlaceOnSpline(ChooseObj, PathSplit.PathSplits[Idx].Path, PathSplit.PathSplits[Idx].ChooseDirDist);
				}
			}

			// Hides pooled markers left over from an earlier split that had more branches.
			for (int Idx=PathSplit.PathSplits.Length; Idx<ChooseObjs.Count; ++Idx)
			{
				ChooseObjs[Idx].SetActive(false);
			}
		}

		SetWalk(false);
		// A checkpoint is saved at each path end, after walking has stopped.
		MiniGame.Instance.SaveCheckPoint();
	}



	// Public Functions
	public void SetAmbushed(bool Value)
	{
		Ambushed = Value;

		if (Ambushed)
		{
			TweenAlpha.Begin(MiniGame.Instance.MiniGameHud.PanelAttack.gameObject, 1f, 1f);
			PauseMoving(Ambushed);
		}
		else
		{
			TweenAlpha.Begin(MiniGame.Instance.MiniGameHud.PanelAttack.gameObject, 1f, 0f);
			// Resuming is deferred to PrepareToDrive, which waits for the driver to get back on.
			StartCoroutine(PrepareToDrive());
		}
	}
	IEnumerator PrepareToDrive()
	{
		if (GabeAnim)
		{
			// Turns the driver back to face forward before the climb.
			RotateToward.SetLocalRotDest(GabeAnim.gameObject, Quaternion.identity);

			// Wait until safe to climb up
			while(!GabeAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				yield return null;
			}

			// Climb on and wait
			GabeAnim.SetBool("Driving", true);
			// Update(0) applies the Driving bool right away, so the next state info describes the
			// climb and its length can be waited on.
			GabeAnim.Update(0f);
			float ClimbDownDuration = GabeAnim.GetNextAnimatorStateInfo(0).length;
			yield return new WaitForSeconds(ClimbDownDuration);
		}

		// Drive on
		PauseMoving(false);
	}
	public void ResetAnims()
	{
		if (HorseAnim)
		{
			HorseAnim.SetTrigger("Reset");
		}
		if (GabeAnim)
		{
			GabeAnim.SetTrigger("Reset");
		}
		if (GryphAnim)
		{
			GryphAnim.SetTrigger("Reset");
		}
		if (WagonAnim)
		{
			WagonAnim.SetTrigger("Reset");
		}
	}
	void SetWalk(bool EnableWalk)
	{
		if (EnableWalk && MiniGame.Instance.MiniGameHud)
		{
			TweenAlpha.Begin(MiniGame.Instance.MiniGameHud.PanelAttack.gameObject, 1f, 0f);
		}

		// The driver and gryphon leave their driving pose only when stopped during an ambush. At
		// an ordinary path end (EnableWalk false, Ambushed false) they stay in it, while the horse
		// and wagon follow EnableWalk directly.
		bool IsDriving = EnableWalk || !Ambushed;
		if (GabeAnim)
		{
			GabeAnim.SetBool("Driving", IsDriving);
		}
		if (GryphAnim)
		{
			GryphAnim.SetBool("Walk", IsDriving);
			if (IsDriving)
			{
				RotateToward.SetLocalRotDest(GryphAnim.gameObject, Quaternion.identity);
			}
		}
		if (HorseAnim)
		{
			HorseAnim.SetBool("Walk", EnableWalk);
		}
		if (WagonAnim)
		{
			WagonAnim.SetBool("Walk", EnableWalk);
		}

		if (EnableWalk)
		{
			// Starts a loop only if none is playing and a sound ID is set, so repeated calls do
			// not stack loops.
			if (!HorseAudioObj && !string.IsNullOrEmpty(HorseSoundLoopID))
			{
				HorseAudioObj = AudioController.Play(HorseSoundLoopID, transform);
			}

			Cam.SetCamTargetDist(CameraDistMoving, 0.3f);
		}
		else
		{
			if (HorseAudioObj)
			{
				HorseAudioObj.Stop();
				HorseAudioObj = null;
			}

			Cam.SetCamTargetDist(CameraDistStopped, 0.3f);
		}
	}
	void PlaceOnSpline(GameObject GameObj, Spline Spline, float Dist)
	{
		if (GameObj && Spline)
		{
			// Turns a distance into a normalised spline parameter. For example, Length 200 and
			// Dist 20 give 0.1.
			float Param = 1f / Spline.Length * Dist;
			GameObj.transform.position = Spline.GetPositionOnSpline(Param);
			GameObj.transform.rotation = Spline.GetOrientationOnSpline(Param);

			MiniGamePathSelect PathSelect = GameObj.GetComponent<MiniGamePathSelect>();
			if (PathSelect)
			{
				PathSelect.Path = Spline;
			}
		}
	}
	public void OnTouchedObject(GameObject GameObj)
	{
		Debug.Log(string.Format("OnTouchedObject: {0}", GameObj));
		MiniGamePathSelect PathSelect = GameObj ? GameObj.GetComponent<MiniGamePathSelect>() : null;
		if (PathSelect)
		{
			ChangePaths(PathSelect.Path);
		}
	}
	void ChangePaths(Spline Path)
	{
		// Finds the parameter on the new path closest to the caravan, searching from 0 to 1, so
		// the caravan joins the branch where it already stands.
		float Param = Path.GetClosestPointParam(transform.position, 5, 0f, 1f, 0.01f);
		SetSpline(Path, 0f, 0f, Param);		

		// Once a branch is chosen, all markers are hidden.
		for (int Idx=0; Idx<ChooseObjs.Count; ++Idx)
		{
			ChooseObjs[Idx].SetActive(false);
		}
	}
	public GameObject SpawnHammer()
	{
		// Returns null when the parent or prefab is missing. Otherwise the projectile sits at the
		// parent's origin with its rotation.
		if (HammerParentTrans && HammerProjPrefab)
		{
			GameObject HammerProj = Instantiate(HammerProjPrefab) as GameObject;
			if (HammerProj)
			{
				HammerProj.transform.parent = HammerParentTrans;
				HammerProj.transform.localPosition = Vector3.zero;
				HammerProj.transform.localRotation = Quaternion.identity;
			
				return HammerProj;
			}
		}
		return null;
	}
	public GameObject SpawnTrebProj()
	{
		// Follows the same rules as SpawnHammer, using the trebuchet parent and prefab.
		if (TrebParentTrans && TrebProjPrefab)
		{
			GameObject TrebProj = Instantiate(TrebProjPrefab) as GameObject;
			if (TrebProj)
			{
				TrebProj.transform.parent = TrebParentTrans;
				TrebProj.transform.localPosition = Vector3.zero;
				TrebProj.transform.localRotation = Quaternion.identity;
			
				return TrebProj;
			}
		}
		return null;
	}
}
