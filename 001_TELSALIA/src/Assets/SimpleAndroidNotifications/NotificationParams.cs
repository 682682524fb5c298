/*
 * Plain data holder for one Android notification: id, delay before it fires, text, sound,
 * vibration and light switches with their patterns, icons and an execute mode, with defaults for
 * optional fields.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;

        /// <summary>
        /// Vibration pattern values, two entries of 1000 by default.
        /// </summary>
        public int[] Vibration = new int[] { 1000, 1000 };

        public NotificationIcon SmallIcon;
        public Color SmallIconColor;

        public string LargeIcon;

        /// <summary>
        /// Light blink on and off times, both 3000 ms by default.
        /// </summary>
        public int LightOnMs = 3000;
        public int LightOffMs = 3000;

        public Color LightColor = Color.green;

        public NotificationExecuteMode Mode;
    }
}
