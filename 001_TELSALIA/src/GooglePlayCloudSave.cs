using System;

/// <summary>
/// The cloud copy of the save in Google Play saved games, under the save's name. The saved-games
/// client is not part of the Google Play Games stand-in, whose player is never signed in, so there
/// is no cloud copy: a load answers FailCallback and a save writes nothing.
/// </summary>
public class GooglePlayCloudSave {
	public static GooglePlayCloudSave Instance = new GooglePlayCloudSave();
	public static Action FailCallback;
	public static Action<string> LoadCallback;

	public void SaveToCloud(string saveName, bool isNewGame) {
	}

	public void LoadFromCloud(string saveName) {
		if (FailCallback != null) FailCallback();
	}
}
