/*
 * Keeps the SpriteRenderer and tk2dBaseSprite components found under this object at one shared
 * color. Setting color pushes the value to each of them, and the starting color is taken from the
 * first sprite found.
 */
using UnityEngine;

public class ColorUnifier : MonoBehaviour {

	private Color _color;
	public Color color {
		get {
			return _color;
		}
		set {
			_color = value;
			SetColor(value);
		}
	}

	protected SpriteRenderer[] baseSprites;
	protected tk2dBaseSprite[] sprites;

	protected virtual void SetColor(Color value) {
		// Color can be set before Unity calls Awake, so the arrays are filled here first.
		if (baseSprites == null) {
			Awake ();
		}

		for (int i = baseSprites.Length - 1; i >= 0; i--) {
			baseSprites [i].color = value;
		}

		for (int j = sprites.Length - 1; j >= 0; j--) {
			sprites [j].color = value;
		}
	}

	public virtual void Awake() {
		if (baseSprites != null) {
			return;
		}

		baseSprites = GetComponentsInChildren<SpriteRenderer> ();
		sprites = GetComponentsInChildren<tk2dBaseSprite> ();
		if (baseSprites.Length > 0) {
			// Setting the property copies the first sprite's color to all the others. Because
			// baseSprites is already set, SetColor does not call Awake again.
			color = baseSprites [0].color;
		} else if (sprites.Length > 0) {
			color = sprites [0].color;
		}

	}
}
