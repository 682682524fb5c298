using UnityEngine;

/// <summary>
/// A language value of -1 is the default before one is chosen. Both volume fields start at 0.
/// </summary>
public class Settings : MonoBehaviour {
	public int quality = 5;
	public float BGMVol;
	public float SFXVol;
	public int language = -1;
	public bool pushNotifications = true;
	public bool notRegistered;
}
