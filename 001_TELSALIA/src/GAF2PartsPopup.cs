using UnityEngine;

/// <summary>
/// A popup drawn by a two-part GAF animation, holding a card object (the offer shown on it).
/// </summary>
public class GAF2PartsPopup : MonoBehaviour {
	public GameObject myCard;
}
