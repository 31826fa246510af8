using UnityEngine;

#if UNITY_IOS

using UnityEngine.iOS;

#endif

public static class IOSNotificationManager {
	public static void RegisterForNotif()
	{
	}

	public static void ScheduleNotification(string message, long delay)
	{
	}

	public static void ClearAllNotification()
	{
	}
}
