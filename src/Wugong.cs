using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A martial art as parsed by DatabaseWugong and saved in PlayerData and NPC. type 1-6 are pad
/// skills, 7 neigong, 8 qinggong; tier is 1-based. Equality and hashing use only id, so a fresh
/// database copy is found by List.Contains and List.Remove.
/// </summary>
[Serializable]
public class Wugong
{
	public int id;
	public string name;
	public int type;
	public int tier;
	public int path;
	public string description;
	public int cd;
	public int mp;
	public int damage;
	public int qi;
	public int flyingSpeed;
	public int rSpeed;

	public float shenfaGrowth;
	public int hpGrowth;
	public int mpGrowth;
	public int hpUp;
	public int mpUp;
	public int mpGen;

	public float criticalRate;
	// Crit multiplier; the parser never sets it, so every wugong crits for 150%.
	public float criticalDamage = 1.5f;

	public int prefabId;
	public string effectName;

	// 1-based indexes into WugongUtils' factor and status tables.
	public int dmgFactorTier = 1;
	public int qiStatus = 1;
	public int qiFactorTier = 1;

	public int level;
	public int exp;
	// True when the level cap of breakThroughStage is reached and a breakthrough is needed.
	public bool limited;
	public int breakThroughStage;

	// Percent per lane (top, center, bottom).
	public int[] defRates = new int[3];
	public int[] dodgeRates = new int[3];
	// One slot per stage (重); slot i is reached at level (i + 1) * 10.
	public int[] statusBonusType = new int[10];
	public int[] statusBonusValue = new int[10];
	public int[] equipBonusType = new int[10];
	public int[] equipBonusValue = new int[10];

	public List<WugongEffect> skillEffect = new List<WugongEffect>();
	public List<WugongEffect> staticEffect = new List<WugongEffect>();

	public Wugong()
	{
	}

	/// <summary>
	/// The copy gets its own arrays and effect lists, with each effect copied as well.
	/// </summary>
	public Wugong(Wugong other)
	{
		foreach (FieldInfo field in typeof(Wugong).GetFields())
		{
			field.SetValue(this, field.GetValue(other));
		}
		defRates = (int[])other.defRates.Clone();
		dodgeRates = (int[])other.dodgeRates.Clone();
		statusBonusType = (int[])other.statusBonusType.Clone();
		statusBonusValue = (int[])other.statusBonusValue.Clone();
		equipBonusType = (int[])other.equipBonusType.Clone();
		equipBonusValue = (int[])other.equipBonusValue.Clone();
		skillEffect = other.skillEffect.ConvertAll(effect => new WugongEffect(effect));
		staticEffect = other.staticEffect.ConvertAll(effect => new WugongEffect(effect));
	}

	/// <summary>
	/// Mp cost at the current level, grown as shown in the level-up panel.
	/// </summary>
	public int GetCurrentMp()
	{
		return (int)(mp * (1 + level * WugongUtils.wugongMpLevelGrowth));
	}

	/// <summary>
	/// mpReduce is a fraction, e.g. 0.2 takes 20% off the current cost.
	/// </summary>
	public int GetAfterMpReduceMp(float mpReduce)
	{
		return (int)(GetCurrentMp() * (1f - mpReduce));
	}

	public int GetCurrentHpUp()
	{
		return hpUp + hpGrowth * level;
	}

	public int GetCurrentMpUp()
	{
		return mpUp + mpGrowth * level;
	}

	public float GetCurrentShenfaUp()
	{
		return shenfaGrowth * level;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Wugong);
	}

	public override int GetHashCode()
	{
		return id;
	}

	public bool Equals(Wugong other)
	{
		if (other == null)
		{
			return false;
		}
		return id == other.id;
	}
}
