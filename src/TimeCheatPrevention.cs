using System;

/// <summary>
/// The one clock the game reads; callers convert the UTC time to local time themselves.
/// </summary>
public static class TimeCheatPrevention
{
	public static DateTime GetDateTimeUTC()
	{
		return DateTime.UtcNow;
	}
}
