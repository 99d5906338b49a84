/*
 * Describes a buff: a stat bonus plus an optional proc with a chance, a use count and an optional
 * condition on a game stat. TryProc rolls only while uses remain and the condition holds, and
 * consumes one use on success.
 */
using UnityEngine;
using System;

public class BuffInfo : MonoBehaviour 
{
	public BuffStat StatType;
	public float StatValue;

	public BuffProc ProcType;
	public float ProcChancePct;
	/// <summary>
	/// Any negative count means unlimited uses; zero disables the proc.
	/// </summary>
	public int ProcCount = -1;

	public BuffConditionOP ConditionType;
	public BuffConditionStat ConditionStat;
	public float ConditionValue;

	public bool ConditionSuccess { get { return CheckCondition(); } }
	
	private bool CheckCondition()
	{
		bool ret = true;
		
		// If either field is None there is no condition and it passes.
		if (ConditionType != BuffConditionOP.None && ConditionStat != BuffConditionStat.None )
		{
			float StatValue = Game.Instance.GetConditionStatValue(ConditionStat);
			ret = CompareCondition(ConditionType, StatValue, ConditionValue);
		}
		
		return ret;
	}

	private bool CompareCondition(BuffConditionOP OP, float ValueA, float ValueB)
	{
		
		switch(OP)
		{
		case BuffConditionOP.Equal:
			return ValueA == ValueB;
		case BuffConditionOP.NotEqual:
			return ValueA != ValueB;
		case BuffConditionOP.LessThan:
			return ValueA < ValueB;
		case BuffConditionOP.LessThanEqual:
			return ValueA <= ValueB;
		case BuffConditionOP.GreaterThan:
			return ValueA > ValueB;
		case BuffConditionOP.GreaterThanEqual:
			return ValueA >= ValueB;
		default:
			return false;
		}
	}
	
	public bool TryProc()
	{
		// Random.value lies in [0,1], so ProcChancePct is a fraction: 0.3 succeeds about 30% of
		// the time and 1 always succeeds.
		if (ProcCount != 0 && ConditionSuccess && UnityEngine.Random.value <= ProcChancePct)
		{
			if (ProcCount > 0)
			{
				ProcCount--;
			}
			return true;
		}
		return false;
	}
}
