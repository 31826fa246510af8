using System;
using UnityEngine;

/// <summary>
/// State shared across scenes. The last stamina and offline-exp times are kept in PlayerPrefs as
/// local DateTime.ToBinary strings; a time never stored reads as new DateTime().
/// </summary>
public static class UniversalClass
{
	public static PlayerData playerData;

	public static DateTime currentDate;
	public static DateTime oldDate;

	// Seconds per stamina point at regeneration speed 100: one event (5 stamina) per average
	// event interval of 900 seconds.
	public static int StaminaUpCircle = 180;
	public static int StaminaUpSecondLeft;

	// Offline exp is given after 5 minutes away and counts at most 8 hours (the work time limit).
	public static double minNeigongGetExpTimeDifference = 300;
	public static int maxNeigongGetExpTimeDifference = 28800;

	private const string lastStaminaUpTimePrefName = "lastStaminaUpTime";
	private const string lastNeigongExpTimePrefName = "lastNeigongExpTime";

	public static DateTime GetLastStaminaUpTime()
	{
		return GetSavedTime(lastStaminaUpTimePrefName);
	}

	public static void UpdateLastStaminaUpTime()
	{
		SaveCurrentTime(lastStaminaUpTimePrefName);
	}

	public static DateTime GetLastNeigongExpTime()
	{
		return GetSavedTime(lastNeigongExpTimePrefName);
	}

	public static void UpdateLastNeigongExpTime()
	{
		SaveCurrentTime(lastNeigongExpTimePrefName);
	}

	private static DateTime GetSavedTime(string prefName)
	{
		string timeString = PlayerPrefs.GetString(prefName);
		if (timeString == null || timeString.Equals(string.Empty))
			return new DateTime();
		return DateTime.FromBinary(Convert.ToInt64(timeString));
	}

	private static void SaveCurrentTime(string prefName)
	{
		PlayerPrefs.SetString(prefName, TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString());
	}
}
