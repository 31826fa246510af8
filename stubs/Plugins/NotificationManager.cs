// Stand-in for the local-notification plugin (NotificationManager, NotificationIcon): keeps the scheduled notifications and prints each one.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum NotificationIcon
{
	Heart
}

public static class NotificationManager
{
	// What is scheduled now, in the order it was sent.
	public static readonly List<(TimeSpan Delay, string Title, string Message, Color SmallIconColor, NotificationIcon SmallIcon)> Scheduled =
		new List<(TimeSpan, string, string, Color, NotificationIcon)>();

	public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
	{
		Scheduled.Add((delay, title, message, smallIconColor, smallIcon));
		Console.WriteLine("[notification] in " + delay + ": " + title + " - " + message);
	}

	public static void CancelAll()
	{
		Scheduled.Clear();
		Console.WriteLine("[notification] all cancelled");
	}
}
