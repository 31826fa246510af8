using System;

/// <summary>
/// One reward of an event. type is the case of GameEventManager's reward switch; entryId and
/// deltaValue mean what that case reads. A trophy is skipped when randomedPosibility > possibility,
/// so the defaults (both 0) always apply.
/// </summary>
[Serializable]
public class Trophy
{
	public const int T_S = 0; // money
	public const int T_POWER = 2; // attribute, entryId 1-5 or 11-16
	public const int T_EXP = 11; // work experience, entryId = work type
	public const int T_ITEM = 5;
	public const int T_FRIENDSHIP = 6;
	public const int T_BECOME_FRIEND = 12; // friend credit

	// Types handled outside the reward switch.
	public enum Type { PVP = 99 }

	public int type;
	public int deltaValue;
	public int entryId;
	public string displayString;
	public int possibility;
	public int randomedPosibility;

	public Trophy()
	{
	}

	public Trophy(int type, int deltaValue, int entryId, string displayString)
	{
		this.type = type;
		this.deltaValue = deltaValue;
		this.entryId = entryId;
		this.displayString = displayString;
	}
}
