using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpellGesture : MonoBehaviour
{
	public bool			CanCastAllSpells = false;
	public bool			ShowGestureDebug = false;
	public Camera		HudCam;

	List<GestureDatum>	GestureInput = new List<GestureDatum>();
	float				GestureMaxDist;

	TouchScript.TouchPoint	TrackingPoint;

	int					DeletionCost = 1;
	int					InsertionCost = 1;
	int					SubstitutionCost = 1;

	bool				MoveSelectionRingAOE = false;

	Spell				FireWallSpell = null;
	GameObject			PressObj;

	DynamicTrailMesh	TrailMesh;
	
	/// <summary>
	/// One straight run of a stroke: its 8-way direction and the screen distance travelled in it.
	/// </summary>
	struct GestureDatum
	{
		public byte	Dir;		// 0..7 = E, NE, N, NW, W, SW, S, SE
		public float Dist;
	}
	
	
	/// <summary>
	/// Accepts only strings that parse as ulong, so no sign or spaces; each character becomes one
	/// byte. Digits are not range-checked, so 8 or 9 pass through as-is.
	/// </summary>
	public static byte[] GestureFromString(string GestureString, bool Reverse = false)
	{
		ulong TempInt;
		if (ulong.TryParse(GestureString, out TempInt))
		{
			// String of 0 to 7 with as many digits as is needed
			byte[] NewGesture = new byte[GestureString.Length];
			for (int n = 0; n < NewGesture.Length; n++)
			{
				NewGesture[n] = (byte)(GestureString[n] - '0');
			}
			if (Reverse)
			{
				return ReverseGesture(NewGesture);
			}
			return NewGesture;
		}
		return null;
	}
	
	
	public static byte[] ReverseGesture(byte[] Dirs)
	{
		// Reverse order and facing of all directions
		byte[] ReverseDirs = new byte[Dirs.Length];
		for (int n = 0; n < Dirs.Length; n++)
		{
			// Walks backwards and turns each direction by 180 degrees: 1 (NE) becomes 5 (SW), and
			// 6 (S) wraps to 2 (N) via & 7.
			ReverseDirs[n] = (byte)((Dirs[Dirs.Length - n - 1] + 4) & 7);
		}
		return ReverseDirs;
	}
	
	void Start()
	{
		TrailMesh = GetComponent<DynamicTrailMesh>();

		// Touch Look
		if (TouchScript.TouchManager.Instance)	// Required for WP8
		{
			TouchScript.TouchManager.Instance.TouchesBegan	+= OnTouchesBegan;
			TouchScript.TouchManager.Instance.TouchesEnded	+= OnTouchesEnded;
			TouchScript.TouchManager.Instance.TouchesMoved	+= OnTouchesMoved;
			TouchScript.TouchManager.Instance.TouchesCancelled += OnTouchesCancelled;
		}
	}
	
	void OnDestroy()
	{
		if (TouchScript.TouchManager.Instance != null)	// Required for WP8
		{
			TouchScript.TouchManager.Instance.TouchesBegan	-= OnTouchesBegan;
			TouchScript.TouchManager.Instance.TouchesEnded	-= OnTouchesEnded;
			TouchScript.TouchManager.Instance.TouchesMoved	-= OnTouchesMoved;
			TouchScript.TouchManager.Instance.TouchesCancelled -= OnTouchesCancelled;
		}
	}
	
	void AddTrailPoint(Vector2 Pos)
	{
		if (TrailMesh)
		{
			// Update our mesh parent to be the level.  This handles trail pieces when we change levels.
			if (TrailMesh.MeshObj && TrailMesh.MeshObj.transform.parent != Game.Instance.SpellMan.transform)
			{
				TrailMesh.MeshObj.transform.parent 			= Game.Instance.SpellMan.transform;
				TrailMesh.MeshObj.transform.localPosition	= Vector3.zero;
				TrailMesh.MeshObj.transform.localScale		= Vector3.one;
			}
		
			// Mesh is inside of our trail component, but is not doing an offset - so it should be allowed to slide along a plane that is parallel to our camera's near clip plane
			// The distance to the plane is 1.0f, because that is our current near clip distance projected onto the XY plane
			Vector3		ScreenPointToPlane = ((Component)TrailMesh).transform.worldToLocalMatrix.MultiplyPoint3x4(HudCam.ScreenToWorldPoint(Pos));
			// Fixed z keeps every trail point on one plane in the trail's local space.
			ScreenPointToPlane.z = -1.0f;
			TrailMesh.AddPoint(ScreenPointToPlane);
		}
	}
	
	bool CheckHitObj(TouchScript.TouchPoint Point, GameObject HitObj)
	{
		if (Point.Layer.Camera == Camera.main)
		{
			Ray PickRay = Camera.main.ScreenPointToRay(Point.Position);
			RaycastHit[] HitInfoAll = Physics.RaycastAll(PickRay);
			foreach (RaycastHit itr in HitInfoAll)
			{
				if (((Component)itr.transform).gameObject == HitObj)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	GameObject GetBestWorldObj(TouchScript.TouchPoint Point)
	{
		if (Point.Layer && Point.Layer.Camera == Camera.main)
		{
			Ray PickRay = Camera.main.ScreenPointToRay(Point.Position);
			RaycastHit[] HitInfoAll = Physics.RaycastAll(PickRay);
			GameObject BestHit = null;
			// Starts at -1 so even a priority-0 hit gets stored, but only hits above 0 are
			// returned.
			int NextBestPriority = -1;
			foreach (RaycastHit itr in HitInfoAll)
			{
				int Priority = 0;
				GameObject HitObj = ((Component)itr.transform).gameObject;
				BiscuitBombLoc BombLoc = null;
				if (HitObj.GetComponent<Pickup>() != null)
				{
					Priority = 5;
				}
				else if ((BombLoc = HitObj.GetComponent<BiscuitBombLoc>()) != null && BombLoc.CanSelect())
				{
					Priority = 4;
				}
				else if (HitObj.GetComponent<BiscuitBomb>() != null)
				{
					Priority = 3;
				}
				else if (HitObj.GetComponent<EnemyAI>() != null)
				{
					Priority = 2;
				}
				else if (HitObj.GetComponent<Destructable>() != null)
				{
					Priority = 1;
				}
				else if (HitObj.GetComponent<Player>() != null)
				{
					// Player outranks every other kind, including pickups at 5.
					Priority = 6;
				}
				
				if (Priority > NextBestPriority)
				{
					NextBestPriority = Priority;
					BestHit = HitObj;
				}
			}

			if (NextBestPriority > 0)
			{
				return BestHit;
			}
		}
		return null;
	}

	bool		CanUseGestures() { return !Game.Instance.Paused || Game.Instance.TutorialPaused; }
	

	void OnTouchesBegan(object sender, TouchScript.Events.TouchEventArgs e)
	{
		if (!enabled)
		{
			return;
		}
		
		InControlFocusStack.SetControlMode(InControlFocusStack.EControlMode.Touch);
		
		// Two fingers restarts our gesture tracking
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}
			
		foreach (TouchScript.TouchPoint itr in e.TouchPoints)
		{
			// Remembered even when gestures are off, so a tap can still reach the object on
			// release.
			PressObj = GetBestWorldObj(itr);
			
			if (CanUseGestures() && itr.Layer != null && itr.Layer.Camera == Camera.main)
			{
				HandleTouchPointBegan(sender, itr);
			}
		}
	}

	void OnTouchesMoved(object sender, TouchScript.Events.TouchEventArgs e)
	{
		if (!enabled)
		{
			return;
		}
		
		InControlFocusStack.SetControlMode(InControlFocusStack.EControlMode.Touch);
		
		// Two fingers restarts our gesture tracking
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}

		// How about keeping this simple for now :)
		foreach (TouchScript.TouchPoint itr in e.TouchPoints)
		{
			if (CanUseGestures() && itr.Layer != null && itr.Layer.Camera == Camera.main)
			{
				HandleTouchPointMoved(sender, itr);
			}
		}
	}

	void OnTouchesEnded(object sender, TouchScript.Events.TouchEventArgs e)
	{
		if (!enabled)
		{
			return;
		}
		
		// Two fingers restarts our gesture tracking
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}

		// How about keeping this simple for now :)
		foreach (TouchScript.TouchPoint itr in e.TouchPoints)
		{
			// A tap counts only if the release ray still hits the object picked at press.
			if (PressObj && CheckHitObj(itr, PressObj))
			{
				PressObj.SendMessage("OnInputTouched", SendMessageOptions.DontRequireReceiver);
			}

			if ( CanUseGestures() && itr.Layer != null && itr.Layer.Camera == Camera.main)
			{
				HandleTouchPointEnded(sender, itr);
			}
		}
	}


	// Will be called when gesture cancelled
	private void OnTouchesCancelled(object sender, TouchScript.Events.TouchEventArgs e)
	{
		if (!enabled)
		{
			return;
		}
		
		TrackingPoint = null;
		MoveSelectionRingAOE = false;
		GestureInput.Clear();
		FireWallSpell = null;
	}

	// Handle our touch begin events
	void HandleTouchPointBegan(object sender, TouchScript.TouchPoint Point)
	{
		AddTrailPoint(Point.Position);
		
		GestureInput.Clear();
		// Seed entry with Dir 0 and Dist 0, so HandleGestureInput always has a top element; a
		// first stroke east extends it instead of pushing a new one.
		GestureInput.Add(new GestureDatum());
		GestureMaxDist = 0;
		
		TrackingPoint = Point;
		
		// While an AOE or fire wall spell is queued, the drag moves its ring instead of drawing a
		// gesture.
		MoveSelectionRingAOE = Game.Instance.QueuedSpell && (Game.Instance.QueuedSpell.IsSpellAOE || Game.Instance.QueuedSpell.IsFireWall);
		if (MoveSelectionRingAOE)
		{
			UpdateSelectionRingAOE();
		}
		
		FireWallSpell = (Game.Instance.QueuedSpell && Game.Instance.QueuedSpell.IsFireWall ? Game.Instance.QueuedSpell : null);
		if (FireWallSpell)
		{
			// A fire wall starts casting on press and is finished on release.
			Game.Instance.TryCastSpell(Game.Instance.AreaOfEffectObject);
		}
		
		// Process the gesture return value (if there is one)
		HandleGestureInput(Point);
	}
	
	// Handle our touch moved events
	void HandleTouchPointMoved(object sender, TouchScript.TouchPoint Point)
	{
		AddTrailPoint(Point.Position);
		
		HandleGestureInput(Point);
		
		UpdateSelectionRingAOE();
	}

	// Handle our touch end events
	void HandleTouchPointEnded(object sender, TouchScript.TouchPoint Point)
	{
		// Clears only when the ended point is the one being tracked.
		if (TrackingPoint != null && TrackingPoint.Id == Point.Id)
		{
			TrackingPoint = null;
		}
		
		if (MoveSelectionRingAOE)
		{
			MoveSelectionRingAOE = false;
			GestureInput.Clear();
			
			if (FireWallSpell)
			{
				FireWallSpell.SendMessage("FinishWall");
				FireWallSpell = null;
				Game.Instance.ClearSelection();
			}
			else
			{
				Game.Instance.TryCastSpell(Game.Instance.AreaOfEffectObject);
			}
		}
		else
		{
			// Process for one last matching run before clearing out our input
			HandleGestureInput(Point);

			// Process for stroke movement amount threshold
			float ResScale = Screen.height / 768.0f;     // 768 is our target vertical height size
			// Scales with screen height against 768 but never below 32 px; at 1536 px high the
			// floor is 128.
			float MinThresh = Mathf.Max(32.0f, 64 * ResScale);	// Constant offset that moves down to higher dpi - Hud size is unrelated to game dpi scale
			// Runs shorter than a fifth of the longest run count as jitter: with a 1000 px longest
			// run, only runs above 200 px survive.
			float GestureThresh = Mathf.Max(MinThresh, GestureMaxDist * 0.2f);	// A fifth of our largest sub-stroke gets allowed
			List<byte> FilteredGesture = new List<byte>();
			foreach (GestureDatum itr in GestureInput)
			{
				if (itr.Dist > GestureThresh)
				{
					FilteredGesture.Add(itr.Dir);
				}
			}
			GestureInput.Clear();
			
			
			// If we still have input, double check against our lists again before reporting
			if (FilteredGesture.Count > 0)
			{
				Spell FoundSpell = null;
				int BestMatchCost = int.MaxValue;
				byte[] FilteredGestureArray = FilteredGesture.ToArray();
				if (ShowGestureDebug)
				{
					Debug.Log("InputGesture:  " + GestureToString(FilteredGestureArray));
				}

  				if (CanCastAllSpells)
				{
					// Check all spells if we've got the ability to cast them all
					foreach (Spell itr in Game.Instance.Spells.Values)
					{
						if (itr)
						{
 							int CastCost = MatchSpell(itr, FilteredGestureArray);
							Debug.Log("Spell " + itr.SpellName + "  Dist " + CastCost);
							// Must stay within the spell's own error limit; ties keep the earlier
							// spell.
							if (CastCost <= itr.SpellGestureMaxError && CastCost < BestMatchCost)
							{
								BestMatchCost = CastCost;
								FoundSpell = itr;
							}
						}
					}
				}
				
				if (!CanCastAllSpells)
				{
					// Otherwise, limit spell detection to our slots
					foreach (Spell itr in Game.Instance.SpellSlots)
					{
						if (itr)
						{
 							int CastCost = MatchSpell(itr, FilteredGestureArray);
							if (ShowGestureDebug)
							{
								Debug.Log("Spell " + itr.SpellName + "  Dist " + CastCost);
							}
							if (CastCost <= itr.SpellGestureMaxError && CastCost < BestMatchCost)
							{
								BestMatchCost = CastCost;
								FoundSpell = itr;
							}
						}
					}
				}

				// Did we get a successful match?                
				if (FoundSpell)
				{
					if (ShowGestureDebug)
					{
						Debug.Log("Matched Spell " + FoundSpell.SpellName + "  MatchDist " + BestMatchCost);
					}
					Game.Instance.OnSpellGesture(FoundSpell);
				}
			}
		}
	}
	
	// Move any Spell AOEs as needed
	void UpdateSelectionRingAOE()
	{		
		if (MoveSelectionRingAOE && TrackingPoint != null)
		{
			Ray			RayPt = Camera.main.ScreenPointToRay(TrackingPoint.Position);
			RaycastHit	Hit;
			// Only layer 12 is hit by this ray.
			if (Physics.Raycast(RayPt, out Hit, float.PositiveInfinity, 1 << 12))
			{
				// Move our attack range
    			Game.Instance.MoveSelectionRingAOE(Hit.point);
			}
		}
	}
	
	int MatchSpell(Spell InSpell, byte[] Dirs)
	{
		if (InSpell)
		{
			// Need to use the error costs for this spell
			SetErrorCosts(InSpell.GestureErrorDel, InSpell.GestureErrorIns, InSpell.GestureErrorSub);
			
			int BestMatch = int.MaxValue;
			for (int i=0; i < InSpell.GestureList.Count; i++)
			{
				if (InSpell.GestureList[i] != null)
				{
					// Run against levenshtein matching and detect our least cost match
					int MatchDist = LevenshteinDistance(Dirs, ((byte[])InSpell.GestureList[i]));
					BestMatch = Mathf.Min(BestMatch, MatchDist);
				}
			}
			return BestMatch;
		}
		return int.MaxValue;
	}
	
	// Input: eight-sided directional vector
	// Output: 0..7 = E, NE, N, NW, W, SW, S, SE
	byte CalculateDirection(Vector2 InVec)
	{
		// y is negated to turn the screen-space angle into 0..7 directions; the +22.5 centres each
		// 45 degree sector on its direction.
		float Angle = Mathf.Atan2(-InVec.y, InVec.x) * Mathf.Rad2Deg + 22.5f; 
		if (Angle < 0)
		{
			Angle += 360.0f;
		}
		else if (Angle >= 360.0f)
		{
			Angle -= 360.0f;
		}
		// Angle is in [0, 360) after the wrap, so the result is 0..7.
		byte Dir = (byte)(Angle / 45.0f);	// This will never be >= 8
		return Dir;
	}
	

	// Keeps track of multiple stroke gestures per gesture
	void HandleGestureInput(TouchScript.TouchPoint Point)
	{
		if (Point.Position != Point.PreviousPosition && GestureInput.Count > 0)
		{
			GestureDatum Top = GestureInput[GestureInput.Count - 1];
			
			// Touch stroke - abstract into 1 of 8 directions
			byte StrokeDir = CalculateDirection(Point.Position - Point.PreviousPosition);
			
			// Check if this is a new direction, or continuing our last direction
			if (StrokeDir != Top.Dir)
			{
				// New direction, push a new gesture input marker
				Top.Dir = StrokeDir;
				Top.Dist = 0;
				// Pushes a copy starting at zero distance; the distance below is then added to
				// that new entry.
				GestureInput.Add(Top);
			}
			
			// Same direction, but we add the distance
			Top.Dist += (Point.Position - Point.PreviousPosition).magnitude;
			
			// Store stroke to existing gesture
			GestureInput[GestureInput.Count - 1] = Top;
			// Longest single run, used to set the noise threshold on release.
			GestureMaxDist = Mathf.Max(GestureMaxDist, Top.Dist);
		}
	}

	string GestureToString(byte[] GestureDirs)
	{
		return string.Join(string.Empty, System.Array.ConvertAll(GestureDirs, x=>x.ToString()));
	}
	
	void SetErrorCosts(int ErrorDel, int ErrorIns, int ErrorSub)
	{
		DeletionCost = ErrorDel;
		InsertionCost = ErrorIns;
		SubstitutionCost = ErrorSub;
	}
	
	// http://stackoverflow.com/questions/9453731/how-to-calculate-distance-similarity-measure-of-given-2-strings
	// LevenshteinDistance for non-strings, uses bytes instead
	int LevenshteinDistance(byte[] Source, byte[] Target)
	{
		// degenerate cases
		if (Source == Target) return 0;
		// An empty source costs Target.Length, not Target.Length times InsertionCost.
		if (Source == null || Source.Length == 0) return Target.Length;
		if (Target == null || Target.Length == 0) return Source.Length;
		
		// create two work vectors of integer distances
		int[,] distance = new int[2, Target.Length + 1];
		
		// initialize the first row
		for (int j = 1; j <= Target.Length; j++)
		{
			distance[0, j] = j * InsertionCost;
		}

		int cost = 0;
		int last = 0;
		for (int i = 1; i <= Source.Length; i++)
		{
			cost = i & 1;
			last = cost ^ 1;

			distance[cost, 0] = i * DeletionCost;
			for (int j = 1; j <= Target.Length; j++)
			{
				if (Target[j - 1] == Source[i - 1])
				{
					distance[cost, j] = distance[last, j - 1];
				}
				else
				{
					int deleteCost = distance[last, j] + DeletionCost;
					int insertCost = distance[cost, j - 1] + InsertionCost;
					int substCost = distance[last, j - 1] + SubstitutionCost;

					distance[cost, j] = Mathf.Min(new int[] {deleteCost, insertCost, substCost});
				}
			}
		}
		// cost holds the last written row; with an empty source or target the early returns handle
		// it.
		return distance[cost, Target.Length];
	}
}
