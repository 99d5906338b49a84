/*
 * Moves an object along a spline, tracking progress as a 0 to 1 parameter in ElapsedTime.
 * SetSpline converts speed into that parameter and snaps the object to its start. Update advances
 * the parameter, wraps it with the chosen WrapMode, shifts the object sideways by Offset, and
 * reports the end through OnReachedEnd. Subclasses hook into OnSplineChanged, OnPauseMoving and
 * OnReachedEnd.
 */
using UnityEngine;
using System;
using SplineUtilities;

public class MoveOnSpline : MonoBehaviour 
{
	public Spline Spline;
	public float Offset;
	public float Speed = 1.0f;
	public float SpeedModifier = 1.0f;
	public float ElapsedTime = 0.0f;
	public WrapMode Wrap = WrapMode.Loop;
	public bool MoveWhilePaused;
	public bool DestroyOnReachedEnd;
	private bool SplineInit;
	private float LastRealTime;
	public string TriggerTag;
	protected bool ReachedEnd;
	protected bool PauseMovement;
	protected MoveOnSplineTrigger PauseTrigger;
	protected float MoveSpeed;

	public bool IsMoving
	{
		get
		{
			return !ReachedEnd;
		}
	}

	public void SetSpline(Spline InSpline, float InOffset, float InSpeed = 0.0f, float InTime = 0.0f, WrapMode InWrap = WrapMode.Loop)
	{
		LastRealTime = Time.realtimeSinceStartup;
		SplineInit = true;
		ElapsedTime = InTime;
		Spline = InSpline;
		Offset = InOffset;
		Wrap = InWrap;
		// An InSpeed of 0 means fall back to the Speed field.
		MoveSpeed = InSpeed != 0.0f ? InSpeed : Speed;
		ReachedEnd = false;
		if (Spline)
		{
			// Dividing by length turns units per second into spline fraction per second: Speed 5
			// on a 50-unit spline gives 0.1, about 10 seconds end to end.
			MoveSpeed = MoveSpeed / Spline.Length;

			// Update our initial transform.
			float T = SplineUtils.WrapValue(ElapsedTime, 0.0f, 1.0f, Wrap);
			transform.position = Spline.GetPositionOnSpline(T);
			transform.rotation = Spline.GetOrientationOnSpline(T);
		}
		OnSplineChanged();
	}

	protected virtual void OnSplineChanged()
	{
    }

	public void PauseMoving(bool NewPause, MoveOnSplineTrigger Trigger = null)
	{
		// Only a real change of state does anything, so OnPauseMoving fires once per transition
		// and repeated calls are ignored.
		if (NewPause && !PauseMovement)
		{
			PauseMovement = NewPause;
			PauseTrigger = Trigger;
			OnPauseMoving();
		}
		else if (!NewPause && PauseMovement)
		{
			PauseMovement = NewPause;
			PauseTrigger = null;
			OnPauseMoving();
		}
	}

	protected virtual void OnPauseMoving()
	{	
    }

	protected virtual void OnReachedEnd()
	{
	}

	// Hard stops moving
	public void StopMoving()
	{
		ReachedEnd = true;
		OnReachedEnd();
	}

	void Update () 
	{
		float Duration = Time.deltaTime;
		if (Game.Instance.Paused && !MoveWhilePaused)
		{
			Duration = 0.0f;
		}
		else if (MoveWhilePaused && Time.timeScale == 0.0f)
		{
			// Paused, move based off real time.
			Duration = Time.realtimeSinceStartup - LastRealTime;
		}
		// Stored every frame so the real-time delta covers only the last frame.
		LastRealTime = Time.realtimeSinceStartup;

		if (Duration != 0.0f && Spline != null && !ReachedEnd && !PauseMovement)
		{
			if (!SplineInit)
			{
				// Lazy setup for a spline assigned in the inspector rather than through SetSpline.
				SetSpline(Spline, Offset, Speed, ElapsedTime, Wrap);
			}

			ElapsedTime += Duration * MoveSpeed;

			float AdjustedElapsedTime = SplineUtils.WrapValue(ElapsedTime, 0.0f, 1.0f, Wrap);

			// The end counts as reached only when the wrapped value lands exactly on 1 going
			// forward or on 0 going backward.
			ReachedEnd = MoveSpeed >= 0.0f ? AdjustedElapsedTime == 1.0f : AdjustedElapsedTime == 0.0f;

			Vector3 NormPath = Spline.GetTangentToSpline(AdjustedElapsedTime);
			NormPath.Normalize();
			// Right is horizontal and perpendicular to the path, so Offset, scaled by the spline's
			// custom value, shifts the object sideways.
			Vector3 Right = Vector3.Cross(Vector3.up, NormPath);
			float CustomVal = Spline.GetCustomValueOnSpline(AdjustedElapsedTime);

			transform.position = Spline.GetPositionOnSpline(AdjustedElapsedTime) + Offset * CustomVal * Right;
			transform.rotation = Spline.GetOrientationOnSpline(AdjustedElapsedTime);

			if (ReachedEnd)
			{
				OnReachedEnd();
				if (DestroyOnReachedEnd)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
