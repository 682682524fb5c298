using System;
using UnityEngine;

/// <summary>
/// This install's id: made once and kept in PlayerPrefs.
/// </summary>
public class DeviceID {
	public static string id {
		get {
			string s = PlayerPrefs.GetString("deviceID", "");
			if (s == "") PlayerPrefs.SetString("deviceID", s = Guid.NewGuid().ToString("N"));
			return s;
		}
	}
}
