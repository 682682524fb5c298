using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller navigation over the UIButtons under its item: the stick or DPad moves the highlight
/// to the nearest button in that direction, A selects the highlighted one. The static canControl
/// switches every control off (buttons under a control then ignore touches too).
/// </summary>
public class UIControl : MonoBehaviour
{
	public static bool canControl = true;

	public HighlightToSelectType highlightMeansSelect;

	[NonSerialized]
	public UIButton selectedButton;

	private UIButton highlighted;

	private GameObject myItem;

	private List<UIButton> buttons = new List<UIButton>();

	public bool isAllActive
	{
		get { return canControl && isActiveAndEnabled; }
	}

	void Awake()
	{
		// On a UIClassModel the item comes through SetMyItem.
		if (myItem == null && GetComponent<UIClassModel>() == null)
		{
			SetMyItem(gameObject);
		}
	}

	void OnEnable()
	{
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 0, Navigate);
		Inputs.RegisterControl(InputPhase.ButtonDown, ControllerButton.A, 0, Confirm);
	}

	void OnDisable()
	{
		Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 0, Navigate);
		Inputs.UnRegisterControl(InputPhase.ButtonDown, ControllerButton.A, 0, Confirm);
	}

	public void SetMyItem(GameObject item)
	{
		myItem = item;
		UpdateBehaviours();
	}

	/// <summary>
	/// Collects the buttons under the item again and links them to this control.
	/// </summary>
	public void UpdateBehaviours()
	{
		buttons.Clear();
		if (myItem == null)
		{
			return;
		}
		var all = myItem.GetComponentsInChildren<UIButton>(true);
		int i = all.Length;
		while (i-- > 0)
		{
			buttons.Add(all[i]);
			all[i].SetMyControl(this);
		}
		if (!buttons.Contains(highlighted))
		{
			highlighted = null;
		}
	}

	private void Navigate(Vector2 dir)
	{
		if (!isAllActive)
		{
			return;
		}
		myItem.SendMessage("OnAxis", new AxisInfo { axis = dir }, SendMessageOptions.DontRequireReceiver);
		UIButton best = null;
		float bestDist = float.MaxValue;
		int i = buttons.Count;
		while (i-- > 0)
		{
			var b = buttons[i];
			if (b == null || b == highlighted || !b.available || !b.gameObject.activeInHierarchy)
			{
				continue;
			}
			// Without a highlight any button will do; otherwise only those within 60 degrees of dir.
			float dist = 0;
			if (highlighted != null)
			{
				Vector2 d = b.transform.position - highlighted.transform.position;
				dist = d.sqrMagnitude;
				if (Vector2.Dot(d.normalized, dir) < 0.5f)
				{
					continue;
				}
			}
			if (dist < bestDist)
			{
				bestDist = dist;
				best = b;
			}
		}
		if (best != null)
		{
			if (highlighted != null)
			{
				highlighted.UnHighlight();
			}
			highlighted = best;
			best.Highlight();
		}
	}

	private void Confirm()
	{
		if (!isAllActive)
		{
			return;
		}
		myItem.SendMessage("OnButton", new ButtonInfo { button = ControllerButton.A }, SendMessageOptions.DontRequireReceiver);
		if (highlighted != null && highlighted.gameObject.activeInHierarchy)
		{
			highlighted.Select();
		}
	}
}

public class ButtonInfo
{
	public ControllerButton button;
}

public class AxisInfo
{
	public Vector2 axis;
}
