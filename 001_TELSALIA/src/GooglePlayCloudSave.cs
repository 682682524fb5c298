using System;
using UnityEngine;

/// <summary>
/// The cloud copy of the save in Google Play saved games, under the save's name. It asks the
/// platform's player whether it is signed in: signed out, a load answers FailCallback and a save
/// writes nothing. Signed in, nothing is read or written either: the saved-games client is not
/// part of the Google Play Games stand-in.
/// </summary>
public class GooglePlayCloudSave {
	public static GooglePlayCloudSave Instance = new GooglePlayCloudSave();
	public static Action FailCallback;
	public static Action<string> LoadCallback;

	public void SaveToCloud(string saveName, bool isNewGame) {
		if (!Social.localUser.authenticated) return;
	}

	public void LoadFromCloud(string saveName) {
		if (!Social.localUser.authenticated && FailCallback != null) FailCallback();
	}
}
