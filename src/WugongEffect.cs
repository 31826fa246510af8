using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A skill effect (ids below 100), a passive static effect (100-199) or an item/title effect.
/// level is the 1-based index into values, chances and buffDurations. Equality and hashing use
/// only id, so List.Contains finds another copy of the same effect and the merge in
/// LoaderAllEffects keeps one entry per id.
/// </summary>
[Serializable]
public class WugongEffect
{
	public int id;
	public string name;
	public string fullName;
	public int type;
	public int flyingEffectId;
	public string description;
	public int level;
	public int displayLevel;
	public int maxLevel;
	public int getWugongLevel;
	public bool isPercent;
	public bool isLate;
	public bool isDebuff;
	public string buffName = string.Empty;
	public int[] values = new int[0];
	public int[] chances;
	public int[] buffDurations;

	public WugongEffect()
	{
	}

	public WugongEffect(WugongEffect other)
	{
		foreach (FieldInfo field in typeof(WugongEffect).GetFields())
		{
			field.SetValue(this, field.GetValue(other));
		}
		values = (int[])other.values?.Clone();
		chances = (int[])other.chances?.Clone();
		buffDurations = (int[])other.buffDurations?.Clone();
	}

	/// <summary>
	/// The value at the current level; levels past the end of values use the last entry, and
	/// level 0 gives 0.
	/// </summary>
	public int getValue()
	{
		if (values == null || values.Length == 0 || level <= 0)
		{
			return 0;
		}
		return values[Mathf.Min(level, values.Length) - 1];
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as WugongEffect);
	}

	public override int GetHashCode()
	{
		return id;
	}

	public bool Equals(WugongEffect other)
	{
		if (other == null)
		{
			return false;
		}
		return id == other.id;
	}
}
