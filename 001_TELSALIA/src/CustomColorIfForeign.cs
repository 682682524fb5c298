using UnityEngine;

/// <summary>
/// Colour given to a text when it falls back to a dynamic font for a foreign language;
/// initialColor keeps the colour it had.
/// </summary>
public class CustomColorIfForeign : MonoBehaviour {
	public Color color = Color.white;
	[HideInInspector] public Color initialColor;
}
