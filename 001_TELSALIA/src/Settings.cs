using UnityEngine;

/// <summary>
/// A language value of -1 is the default before one is chosen. Both volumes start full (1).
/// </summary>
public class Settings : MonoBehaviour {
	public int quality = 5;
	public float BGMVol = 1f;
	public float SFXVol = 1f;
	public int language = -1;
	public bool pushNotifications = true;
	public bool notRegistered;
}
