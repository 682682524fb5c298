// Replaces Simple Android Notifications' NotificationManager and its enums (the plug-in's NotificationParams is the game's own file): a device that keeps the notifications scheduled on it until cancelled; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { BBLL }
	public enum NotificationExecuteMode { Inexact }

	public static class NotificationManager
	{
		static int lastId;
		// what the device holds: id, delay from the call, title, message
		public static readonly List<(int id, TimeSpan delay, string title, string message)> Scheduled = new List<(int, TimeSpan, string, string)>();

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.BBLL)
		{
			Scheduled.Add((++lastId, delay, title, message));
			return lastId;
		}
		public static void CancelAll() { Scheduled.Clear(); }
	}
}
