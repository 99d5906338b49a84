/*
 * Runs a caravan minigame as a lazily created singleton. Awake loads tuning values from a settings
 * prefab and resets meters, lives and counters. Each frame the code refills two attack meters,
 * counts down a danger timer while enemies are inside the inner ring, and shows the danger ring
 * while the outer ring has enemies. Controller input either picks a target (a path selector or an
 * enemy) or spends meter on one of four attacks. Each attack auto-targets the nearest living enemy
 * if none is selected, plays an animation, and uses a delayed coroutine to stun, damage or kill.
 * Coin and gem totals come from Game events and are written to both saves when results are shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class MiniGame : MonoBehaviour
{
	private static MiniGame s_Inst = null;
	public static MiniGame Instance
	{
		get
		{
			if (s_Inst == null)
			{
				GameObject GameObj = new GameObject("__MiniGameObj__");
				// AddComponent runs Awake immediately, so InitGame has already filled Settings and
				// the meters before the getter returns the new instance.
				s_Inst = GameObj.AddComponent<MiniGame>();
			}
			
			return s_Inst;
		}
	}
	
	/// <summary>
	/// Reports whether an instance is stored without creating one, unlike Instance.
	/// </summary>
	public static bool HasInstance
	{
		get
		{
			return s_Inst != null;
		}
	}
	
	// Exported components
	
	public MiniGameCaravan Caravan;
	public MiniGameCastle Castle;
	public MiniGameLorlanix Lorlanix;
	
	public GameObject DangerRing;
	public MiniGameDangerRing DangerRingInner;
	public MiniGameDangerRing DangerRingOuter;
	
	public MiniGameAmbush CurrentAmbush;
	public Spline CheckPointPath;
	public float CheckPointPosition;
	
	public int NumKilled = 0;
	public int NumCoins = 0;
	public int NumGems = 0;
	
	public float LevelDuration = 0.0f;
	
	// Auto-assigned components
	
	public MiniGameSettings Settings { get; private set; }
	
	public float MeterGabe { get; private set; }
	public float MeterGabePct { get; private set; }
	public float MeterGryph { get; private set; }
	public float MeterGryphPct { get; private set; }
	
	public float DangerTimer { get; private set; }
	
	public MiniGameHudUI MiniGameHud { get; set; }
	
	public GameObject ResultsObj { get; set; }
	
	public int InitialWandCount { get; private set; }
	public int InitialTreasureCount { get; private set; }
	public int NumLives { get; private set; }
	
	
	// Public Methods
	
	void Awake()
	{
		InitGame();
	}
	
	void Start()
	{
		Game.Instance.OnCoinPickup += new Action<int>(OnCoinPickup);
		Game.Instance.OnGemPickup += new Action<int>(OnGemPickup);
	}
	
	void InitGame()
	{
		// Every later read of Settings depends on this prefab being present under Resources.
		// InitGame must run before Update or any attack.
		this.Settings = (Resources.Load("MiniGameSettings") as GameObject).GetComponent<MiniGameSettings>();
		
		this.MeterGabe = this.Settings.MeterGabeStart;
		// The percentage is a 0–1 fraction of the maximum; for example, a start of 50 with a max
		// of 100 gives 0.5.
		this.MeterGabePct = this.MeterGabe / this.Settings.MeterGabeMax;
		
		this.MeterGryph = this.Settings.MeterGryphStart;
		this.MeterGryphPct = this.MeterGryph / this.Settings.MeterGryphMax;
		
		// A value of -1 marks that no countdown is running. Update returns to -1 whenever the
		// inner ring is empty.
		this.DangerTimer = -1.0f;
		
		// Lives start at 3, and AddLives keeps them within 0 to 3.
		this.NumLives = 3;
		
		this.NumKilled = 0;
		this.NumCoins = 0;
		this.NumGems = 0;
		
		this.LevelDuration = 0.0f;
		
		// The counts are read from the save once, when the game is set up.
		this.InitialWandCount = GetWandCount();
		this.InitialTreasureCount = GetTreasureCount();
	}
	
	void Update()
	{
		CheckInput();
		
		// Accumulates seconds of play. ShowResults truncates this to whole seconds before saving
		// it.
		LevelDuration += Time.deltaTime;
		
		// Update meters
		this.MeterGabe = Mathf.Min(Settings.MeterGabeMax, MeterGabe + Time.deltaTime * Settings.MeterGabeRate);
		// The preceding Min caps the meter at its maximum. For example, a rate of 10 over a 0.1 s
		// frame adds 1.
		this.MeterGabePct = this.MeterGabe / Settings.MeterGabeMax;
		
		this.MeterGryph = Mathf.Min(Settings.MeterGryphMax, MeterGryph + Time.deltaTime * Settings.MeterGryphRate);
		this.MeterGryphPct = this.MeterGryph / Settings.MeterGryphMax;
		
		// Update danger timer
		if (this.DangerRingInner)
		{
			// While enemies stay inside the inner ring, a timer that is not positive is set to
			// DangerCountDown, then counts down on later frames. With a countdown of 5, the ambush
			// fails after 5 s. On the next frame the timer is 0 again, so it restarts at 5 if
			// enemies remain.
			if (this.DangerRingInner.EnemyCount > 0)
			{
				if (this.DangerTimer > 0.0f)
				{
					this.DangerTimer = Mathf.Max(0.0f, DangerTimer - Time.deltaTime);
					
					// Ambush failed
					if (this.DangerTimer <= 0.0f)
					{
						if (this.CurrentAmbush)
						{
							// The ambush is cleared after its reset, so a later failure does not
							// reset it again.
							this.CurrentAmbush.ResetAmbush();
							this.CurrentAmbush = null;
						}
						
						if (this.MiniGameHud)
						{
							this.MiniGameHud.ShowRetryDialog();
						}
					}
				}
				else
				{
					this.DangerTimer = Settings.DangerCountDown;
				}
			}
			else
			{
				// Emptying the inner ring cancels any countdown in progress.
				this.DangerTimer = -1.0f;
			}
		}
		
		// Update danger ring
		if (this.DangerRingOuter && this.DangerRing)
		{
			if (this.DangerRingOuter.EnemyCount > 0)
			{
				// The activeSelf checks call SetActive only when the ring's state actually
				// changes.
				if (!this.DangerRing.activeSelf)
				{
					this.DangerRing.SetActive(true);
				}
			}
			else if (this.DangerRing.activeSelf)
			{
				this.DangerRing.SetActive(false);
			}
		}
	}
	
	
	void CheckInput()
	{
		// Cheap nasty input check
		InputDevice InputDev = InputManager.ActiveDevice;
		
		// Change target with bumpers
		if (InputDev.RightBumper.WasPressed || InputDev.LeftBumper.WasPressed)
		{
			// The stick is read only on the frame a bumper is pressed. A centred stick selects
			// nothing.
			Vector2 Dir = InputDev.LeftStick.Vector;
			if (Dir != Vector2.zero)
			{
				// Move the analog stick relative to the camera to get the facing direction
				Vector3 DirWorld = new Vector3(Dir.x, 0.0f, Dir.y);
				float CamRotY = Camera.main.transform.rotation.eulerAngles.y;
				Matrix4x4 CamRot = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0.0f, CamRotY, 0.0f), Vector3.one);
				// Rotates the stick by the camera's yaw so that stick-up means camera-forward.
				// With a yaw of 90, stick (0,1) becomes world (1,0,0).
				DirWorld = CamRot.MultiplyVector(DirWorld);
				
				// Select enemy or check point
				if (MiniGamePathSelect.AllPathSelect.Count > 0)
				{
					// While any path selectors exist, the stick chooses among them instead of
					// enemies.
					this.SelectPathInDirection(DirWorld);
				}
				else
				{
					this.SelectNextEnemyInDirection(DirWorld);
				}
			}
		}
		
		// Player power attacks
		if (MiniGamePathSelect.AllPathSelect.Count > 0)
		{
			// While path selectors exist, any face button passes the current target to the caravan
			// instead of attacking.
			if (InputDev.Action1.WasPressed || InputDev.Action2.WasPressed || InputDev.Action3.WasPressed || InputDev.Action4.WasPressed)
			{
				this.Caravan.OnTouchedObject(Game.Instance.SelectedTarget);
			}
		}
		else
		{
			// Gabe
			if (InputDev.Action1.WasPressed)
			{
				// Within Gabe's pair and within Gryph's pair only one button fires per frame, but
				// one Gabe and one Gryph attack can both fire in the same frame.
				DoGabeAttack02();
			}
			else if (InputDev.Action3.WasPressed)
			{
				DoGabeAttack01();
			}
			
			// Gryph
			if (InputDev.Action4.WasPressed)
			{
				DoGryphAttack01();
			}
			else if (InputDev.Action2.WasPressed)
			{
				DoGryphAttack02();
			}
		}
	}
	
	
	/// <summary>
	/// Picks the selector with the largest dot product between the normalized input and its flat
	/// offset from the gryph. The offset is not normalized, so a farther selector at the same angle
	/// scores higher.
	/// </summary>
	void SelectPathInDirection(Vector3 InDir)
	{
		if (InDir == Vector3.zero)
		{
			return;
		}
		
		InDir.Normalize();
		
		// Default to up if possible
		float MaxPref = -2.0f;
		// Starting at -2, a selector can win even when it lies behind, provided its dot exceeds
		// -2.
		GameObject SelObj = null;
		Vector3 WagonPosCached = this.Caravan.GryphAnim.transform.position;
		for (int i = 0; i < MiniGamePathSelect.AllPathSelect.Count; i++)
		{
			Vector3 DirTo = MiniGamePathSelect.AllPathSelect[i].transform.position - WagonPosCached;
			DirTo.y = 0.0f;
			float Alignment = Vector3.Dot(InDir, DirTo);
			if (Alignment > MaxPref)
			{
				MaxPref = Alignment;
				SelObj = MiniGamePathSelect.AllPathSelect[i].gameObject;
			}
		}
		
		// Call auto-highlight function in main game
		if (SelObj)
		{
			Game.Instance.OnTargetSelected(SelObj);
		}
	}
	
	
	/// <summary>
	/// Keeps the enemy with the smallest squared flat distance among those whose dot exceeds 0.707.
	/// The offset is unnormalized, so an enemy 0.5 units straight ahead scores 0.5 and is skipped,
	/// while one 2 units ahead scores 2.
	/// </summary>
	void SelectNextEnemyInDirection(Vector3 InDir)
	{
		if (InDir == Vector3.zero)
		{
			return;
		}
		
		InDir.Normalize();
		
		// Default to closest enemy
		float MinDist = float.MaxValue;
		GameObject SelObj = null;
		
		// if you have a selected target it should be the previous frame and therefore the closest
		Vector3 WagonPosCached = Game.Instance.SelectedTarget ? Game.Instance.SelectedTarget.transform.position
										: this.Caravan.GryphAnim.transform.position;
		
		for (int i = 0; i < EnemyAI.AllEnemies.Count; i++)
		{
			Vector3 DirTo = EnemyAI.AllEnemies[i].transform.position - WagonPosCached;
			DirTo.y = 0.0f;
			float Alignment = Vector3.Dot(InDir, DirTo);
			float Distance = DirTo.sqrMagnitude;
			if (Alignment > 0.707 && Distance < MinDist)
			{
				MinDist = Distance;
				SelObj = EnemyAI.AllEnemies[i].gameObject;
			}
		}
		
		// Call auto-highlight function in main game
		if (SelObj)
		{
			Game.Instance.OnTargetSelected(SelObj);
		}
	}
	
	
	void OnCoinPickup(int Value)
	{
		// Subscribed in Start to Game's pickup events, so it adds each pickup's value.
		NumCoins += Value;
	}
	
	
	void OnGemPickup(int Value)
	{
		NumGems += Value;
	}
	
	
	public void SaveCheckPoint()
	{
		if (Caravan)
		{
			// A checkpoint is just the caravan's spline plus its elapsed time along it.
			CheckPointPath = Caravan.Spline;
			CheckPointPosition = Caravan.ElapsedTime;
		}
	}
	
	
	public void LoadCheckPoint()
	{
		// Reloading always costs a life first, which clamps at 0. If no path was saved, only the
		// life and the dialog change.
		AddLives(-1);

		if (MiniGameHud)
		{
			this.MiniGameHud.HideRetryDialog();
		}
			
		if (Caravan && CheckPointPath)
		{
			Caravan.ResetAnims();
			// Puts the caravan back at the saved elapsed time on the saved spline, then resumes
			// movement.
			Caravan.SetSpline(CheckPointPath, 0.0f, 0.0f, CheckPointPosition);
			Caravan.PauseMoving(false);
		}
	}
	
	
	void ChooseBestTarget()
	{
		// Distances are squared and measured from the wagon, not the gryph. Dead enemies are
		// skipped, and nothing is selected when none are alive.
		float MinDist = float.MaxValue;
		GameObject BestEnemyTarget = null;
		
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
		{
			// Living only
			if (Enemy.Health <= 0)
			{
				continue;
			}
			
			float DistSq = (Enemy.transform.position - Caravan.WagonAnim.transform.position).sqrMagnitude;
			if (DistSq < MinDist)
			{
				MinDist = DistSq;
				BestEnemyTarget = Enemy.gameObject;
			}
		}
		
		// Select based on initial parameters
		if (BestEnemyTarget)
		{
			Game.Instance.OnTargetSelected(BestEnemyTarget);
		}
	}
	
	
	void StunEnemiesAOE(Vector3 Pos, float Radius)
	{
		// Squaring the radius lets the test compare squared distances without a square root.
		float RadiusSq = Radius * Radius;
		
		// Copy the list since we'll potentially delete some enemies
		List<EnemyAI> EnemyList = new List<EnemyAI>();
		
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
		{
			// Living only
			if (Enemy.Health <= 0 || (Enemy.transform.position - Pos).sqrMagnitude > RadiusSq)
			{
				continue;
			}
			
			EnemyList.Add(Enemy);
		}
		
		// Do distance check on copied list, which doesn't change while we go through it
		foreach (EnemyAI Enemy in EnemyList)
		{
			// Spawn a stun graphic on each enemy
			if (Caravan.HammerStunEnemyPrefab)
			{
				GameObject StunEnemyObj = Instantiate(Caravan.HammerStunEnemyPrefab) as GameObject;
				if (StunEnemyObj)
				{
					// The effect is parented to the enemy so it follows it, and it is destroyed
					// after the same duration as the stun.
					StunEnemyObj.transform.parent = Enemy.transform;
					StunEnemyObj.transform.localPosition = Vector3.zero;
					TimedDestroy.DestroyAfter(StunEnemyObj, Settings.GabeStunDuration);
				}
			}
			
			Enemy.OnStunned(Settings.GabeStunDuration);
		}
	}
	
	
	void DamageEnemiesAOE(Vector3 Pos, float Radius, float Damage)
	{
		float RadiusSq = Radius * Radius;
		
		// Copy the list since we'll potentially delete some enemies
		List<EnemyAI> EnemyList = new List<EnemyAI>();
		
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
		{
			// Living only
			if (Enemy.Health <= 0 || (Enemy.transform.position - Pos).sqrMagnitude > RadiusSq)
			{
				continue;
			}
			
			EnemyList.Add(Enemy);
		}
		
		// Do distance check on copied list, which doesn't change while we go through it
		foreach (EnemyAI Enemy in EnemyList)
		{
			// The cast truncates, so 12.9 damage becomes 12.
			Enemy.TakeDamage(Game.MakeDamageInfo((int)Damage, this, Game.DeathType.Fall));
		}
	}
	
	
	void DamageEnemiesCone(Vector3 Pos, Vector3 Dir, float ConeAngle, float ConeRadius)
	{
		// ConeAngle is measured from the cone axis; for example, 30 gives a cosine of about 0.866.
		// Enemies whose flat direction dots below that are skipped.
		float CosConeAngle = Mathf.Cos(ConeAngle * Mathf.Deg2Rad);
		float ConeRadiusSq = ConeRadius * ConeRadius;
		
		// Copy the list since we'll potentially delete some enemies
		List<EnemyAI> EnemyList = new List<EnemyAI>();
		
		// Flattening the direction stops height differences from affecting the angle test,
		// although the radius test above still uses full 3D distance.
		Dir.y = 0.0f;
		Dir.Normalize();
		
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
		{
			// Living only
			if (Enemy.Health <= 0 || (Enemy.transform.position - Pos).sqrMagnitude > ConeRadiusSq)
			{
				continue;
			}
			
			Vector3 DirTo = Enemy.transform.position - Pos;
			DirTo.y = 0.0f;
			DirTo.Normalize();
			if (Vector3.Dot(DirTo, Dir) < CosConeAngle)
			{
				continue;
			}
			
			EnemyList.Add(Enemy);
		}
		
		// Do distance check on copied list, which doesn't change while we go through it
		foreach (EnemyAI Enemy in EnemyList)
		{
			AudioController.Play("BadDogBreathHit", Enemy.transform);
			
			// Enemies inside the cone are killed outright rather than damaged.
			Game.Instance.KillTarget(Enemy.gameObject, null);
		}
	}
	
	
	public void DoGabeAttack01()
	{
		float Cost = Settings.AttackGabeCostA;
		// Affordability is checked before targeting. The meter is spent only once a target exists,
		// before the Caravan check.
		if (MeterGabe >= Cost)
		{
			// One chance to do auto-target, but don't overwrite the existing target on recastings
			if (!Game.Instance.SelectedTarget)
			{
				ChooseBestTarget();
			}
			
			if (Game.Instance.SelectedTarget)
			{
				MeterGabe -= Cost;
				
				// Yeah this kind of sucks, but I can't seem to find another way to mirror this animation
				if (this.Caravan)
				{
					AnimatorEx.CycleBool(this.Caravan.GabeAnim, "Stun");
					StartCoroutine(SpawnStunLightning(Settings.HammerStunDelay));
				}
			}
		}
	}
	
	
	IEnumerator SpawnStunLightning(float Delay)
	{
		// The target's transform is captured before the delay. The stun lands wherever that
		// transform is once the delay ends.
		Transform TargetTrans = Game.Instance.SelectedTarget.transform;
		
		yield return new WaitForSeconds(Delay);
		
		StunEnemiesAOE(TargetTrans.position, Settings.GabeStunRadius);
		
		if (Caravan.HammerStunEffect)
		{
			// Deactivating before moving and reactivating restarts the effect at the new position.
			Caravan.HammerStunEffect.SetActive(false);
			Caravan.HammerStunEffect.transform.position = TargetTrans.position;
			Caravan.HammerStunEffect.SetActive(true);
			
			AudioObject StunSound = null;
			if (!string.IsNullOrEmpty(Settings.StunLoopSoundID))
			{
				StunSound = AudioController.Play(Settings.StunLoopSoundID, Caravan.HammerStunEffect.transform);
			}
			
			// The loop sound plays for exactly the stun duration, then it is stopped and the end
			// sound plays.
			yield return new WaitForSeconds(Settings.GabeStunDuration);
			
			if (StunSound)
			{
				StunSound.Stop();
			}
			
			if (!string.IsNullOrEmpty(Settings.StunEndSoundID))
			{
				AudioController.Play(Settings.StunEndSoundID, Caravan.HammerStunEffect.transform);
			}
			
			Caravan.HammerStunEffect.SetActive(false);
		}
	}
	
	
	public void DoGabeAttack02()
	{
		float Cost = Settings.AttackGabeCostB;
		if (MeterGabe >= Cost)
		{
			// One chance to do auto-target, but don't overwrite the existing target on recastings
			if (!Game.Instance.SelectedTarget)
			{
				ChooseBestTarget();
			}
			
			if (Game.Instance.SelectedTarget)
			{
				MeterGabe -= Cost;
				
				// Yeah this kind of sucks, but I can't seem to find another way to mirror this animation
				if (this.Caravan)
				{
					AnimatorEx.CycleBool(this.Caravan.GabeAnim, "Attack");
					StartCoroutine(SpawnHammer(Settings.HammerThrowDelay));
				}
			}
		}
	}
	
	IEnumerator SpawnHammer(float Delay)
	{
		Transform TargetTrans = Game.Instance.SelectedTarget.transform;
		
		// Manually orient gabe towards the target, for flight direction
		RotateToward.LookAt(this.Caravan.GabeAnim.gameObject, TargetTrans);
		
		yield return new WaitForSeconds(Delay);
		
		GameObject HammerObj = Caravan.SpawnHammer();
		Projectile HammerProj = HammerObj ? HammerObj.GetComponent<Projectile>() : null;
		if (HammerProj)
		{
			// Unparenting lets the hammer fly independently of the caravan. Each spawned
			// projectile gets its own hit subscription.
			HammerProj.transform.parent = null;
			HammerProj.Target = TargetTrans;
			HammerProj.EventHitTarget += new Action<Projectile, GameObject>(OnHammerHit);
		}
	}
	
	
	void OnHammerHit(Projectile Proj, GameObject HitObj)
	{
		if (HitObj && !string.IsNullOrEmpty(Settings.HammerHitSoundID))
		{
			AudioController.Play(Settings.HammerHitSoundID, HitObj.transform);
		}
		
		// A hammer hit kills the struck object directly.
		Game.Instance.KillTarget(HitObj, null);
	}
	
	
	public void DoGryphAttack01()
	{
		float Cost = Settings.AttackGryphCostA;
		if (MeterGryph >= Cost)
		{
			// One chance to do auto-target, but don't overwrite the existing target on recastings
			if (!Game.Instance.SelectedTarget)
			{
				ChooseBestTarget();
			}
			
			if (Game.Instance.SelectedTarget)
			{
				MeterGryph -= Cost;
				
				if (this.Caravan)
				{
					AnimatorEx.CycleBool(this.Caravan.GryphAnim, "BadBreath");
				}
				
				StartCoroutine(DoBreathDamage());
			}
		}
	}
	
	
	IEnumerator DoBreathDamage()
	{
		Transform TargetTrans = Game.Instance.SelectedTarget.transform;
		RotateToward.LookAt(this.Caravan.GryphAnim.gameObject, TargetTrans);
		
		yield return new WaitForSeconds(Settings.GryphBreathDamageDelay);
		
		// The direction is taken after the delay, from the target's position at that moment.
		Vector3 AttackDir = TargetTrans.position - Caravan.GryphAnim.transform.position;
		DamageEnemiesCone(this.Caravan.GryphAnim.transform.position, AttackDir, Settings.GryphBreathAngle, Settings.GryphBreathRadius);
	}
	
	
	public void DoGryphAttack02()
	{
		float Cost = Settings.AttackGryphCostB;
		if (MeterGryph >= Cost)
		{
			// One chance to do auto-target, but don't overwrite the existing target on recastings
			if (!Game.Instance.SelectedTarget)
			{
				ChooseBestTarget();
			}
			
			if (Game.Instance.SelectedTarget)
			{
				MeterGryph -= Cost;
				
				if (this.Caravan)
				{
					AnimatorEx.CycleBool(this.Caravan.GryphAnim, "BombThrow");
					StartCoroutine(SpawnTrebProj(Settings.TrebProjDelay));
				}
			}
		}
	}
	
	
	IEnumerator SpawnTrebProj(float Delay)
	{
		Transform TargetTrans = Game.Instance.SelectedTarget.transform;
		RotateToward.LookAt(this.Caravan.GryphAnim.gameObject, TargetTrans);

		yield return new WaitForSeconds(Delay);
		
		GameObject TrebObj = Caravan.SpawnTrebProj();
		Projectile TrebProj = TrebObj ? TrebObj.GetComponent<Projectile>() : null;
		if (TrebProj)
		{
			TrebProj.transform.parent = null;
			TrebProj.Target = TargetTrans;
			TrebProj.EventHitTarget += new Action<Projectile, GameObject>(OnTrebHit);
		}
	}
	
	
	void OnTrebHit(Projectile Proj, GameObject HitObj)
	{
		// Spawn explosion
		if (Caravan && Caravan.TrebExplosionPrefab)
		{
			// The explosion and the area damage are both centred on the struck object's position.
			Instantiate(Caravan.TrebExplosionPrefab, HitObj.transform.position, Quaternion.identity);
		}
		
		DamageEnemiesAOE(HitObj.transform.position, Settings.GryphExplosionRadius, Settings.GryphExplosionDamage);
	}
	
	
	public void ShowResults()
	{
		// Kills are read from Game when the results are shown. All totals are added before both
		// saves are written, and only then are the results revealed.
		NumKilled = Game.Instance.EnemiesKilled;
		
		MiniGameSave.Instance.AddTotalKills(NumKilled);
		MiniGameSave.Instance.AddTotalCoins(NumCoins);
		MiniGameSave.Instance.AddTotalGems(NumGems);
		MiniGameSave.Instance.AddTotalTime((int)LevelDuration);
		MiniGameSave.Instance.SaveGame();
		
		GameSave.Instance.SaveGame();
		
		if (this.ResultsObj)
		{
			this.ResultsObj.SetActive(true);
		}
	}
	
	
	public int GetWandCount()
	{
		return GameSave.Instance.GetItemCount(Settings.WandItem);
	}
	
	
	public int GetTreasureCount()
	{
		int Cnt = 0;
		
		for (int i = 0; i < Settings.TreasureItems.Length; i++)
		{
			// Counts distinct treasure items owned, not quantities. Counts of 3, 0 and 1 give 2.
			Cnt += GameSave.Instance.GetItemCount(Settings.TreasureItems[i]) > 0 ? 1 : 0;
		}
		
		return Cnt;
	}
	
	
	public void AddLives(int Amount)
	{
		// Lives stay between 0 and 3; for example, 3 plus 2 stays at 3.
		NumLives = Mathf.Clamp(NumLives + Amount, 0, 3);
	}
}
