/*
 * A drag slider: OnSelect starts tracking and registers a mouse-up handler that unselects it.
 * While the slider is selected, LateUpdate projects the mouse onto the segment from point0 to
 * point1, sets percent (the fill clip and the peg position) and calls Invoke each frame.
 */
using UnityEngine;

public class UISlider : UIButton
{
	private bool isXAxis;

	private Vector2 minMax;

	public Transform point0;

	public Transform point1;

	public Transform peg;

	public tk2dClippedSprite fill;

	private bool isSelected;

	private float _percent;

	public float percent
	{
		get
		{
			return _percent;
		}
		set
		{
			_percent = value;
			fill.clipTopRight = new Vector2(value, 1f);
			Vector3 position = Vector3.Lerp(point0.position, point1.position, value);
			position.z = peg.position.z;
			peg.position = position;
		}
	}

	private void OnSelect(bool instant)
	{
		isSelected = true;
		Inputs.RegisterControl(InputPhase.ButtonUp, ControllerButton.MOUSE, 0, UnSelectOnMouseUp, 15, 10);
	}

	private void UnSelectOnMouseUp()
	{
		UnSelect();
		Inputs.UnRegisterControl(InputPhase.ButtonUp, ControllerButton.MOUSE, 0, UnSelectOnMouseUp);
	}

	public override void UnSelect(bool instant = false)
	{
		isSelected = false;
		SendMessage("OnUnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}

	private void LateUpdate()
	{
		if (isSelected)
		{
			// The out argument writes _percent directly, and the assignment after it runs the
			// setter so the fill and the peg follow.
			ClosestPointOnLine(UI.camera.ScreenToWorldPoint(Input.mousePosition), out _percent);
			percent = _percent;
			Invoke();
		}
	}

	private Vector2 ClosestPointOnLine(Vector2 vPoint, out float percent)
	{
		Vector2 vector = point0.position;
		Vector2 vector2 = point1.position;
		Vector2 vector3 = vPoint - vector;
		Vector2 normalized = (vector2 - vector).normalized;
		float num = Vector2.Distance(vector, vector2);
		// The projection onto the segment is clamped to its length. With point0 at (0,0), point1
		// at (10,0) and the mouse at (4,3), the dot product is 4, so percent is 0.4 and the
		// returned point is (4,0).
		float num2 = Mathf.Clamp(Vector2.Dot(normalized, vector3), 0f, num);
		percent = num2 / num;
		Vector2 vector4 = normalized * num2;
		return vector + vector4;
	}
}
