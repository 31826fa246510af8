using System;
using UnityEngine;

#if UNITY_ANDROID


#endif

public class NotificationParams {
	public int Id;
	public System.TimeSpan Delay;
	public string Title;
	public string Message;
	public string Ticker;
	public NotificationIcon SmallIcon;
	public Color SmallIconColor;
	public string LargeIcon;
	public bool Sound = true;
	public bool Vibrate = true;
	public bool Light = true;
}
