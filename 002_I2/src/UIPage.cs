/*
 * A UI page that starts hidden and is shown or hidden by broadcasting OnShow or OnHide to the
 * reaction components on its GameObject. A hide finishes at once unless a reaction reports
 * Interrupted; otherwise HideFinish waits in onFinishCallback until ReactionFinished runs it. It
 * also hides itself on the shared "hideEverything" signal, and stops listening for it in
 * OnDestroy.
 */
using System;
using UnityEngine;

public class UIPage : UIGrouped
{
	protected bool _isShown;

	public bool destroyWhenHid;

	private bool alreadyShown;

	public bool isShown
	{
		get
		{
			return _isShown;
		}
	}

	protected override void Awake2()
	{
		base.Awake2();
		// Forces the shown state first, because Hide returns early when the page is not shown and
		// the object is already inactive; the instant hide with no reaction then deactivates the
		// object without destroying its pack, since alreadyShown is still false.
		_isShown = true;
		Hide(true, true);
		if (!(this is Transition))
		{
			UI.caller.Listen("hideEverything", onHideEverything);
		}
	}

	private void onHideEverything()
	{
		if (_isShown)
		{
			Hide(true, true);
		}
	}

	private void ShowInside(bool openGroup, bool instant = false, bool openAnyway = false)
	{
		if (_isShown && !openAnyway)
		{
			return;
		}
		_isShown = true;
		base.gameObject.SetActive(true);
		if ((bool)GetComponent<Puppet>())
		{
			GetComponent<Puppet>().UnPoolSpecial();
		}
		Transform transform = null;
		// Set before OnShow is sent, so a reaction that finishes, even at once, triggers
		// ShowFinished through ReactionFinished.
		onFinishCallback = ShowFinished;
		Vector3 localScale = base.transform.localScale;
		Vector3 localPosition = base.transform.localPosition;
		Quaternion localRotation = base.transform.localRotation;
		// If an inactive ancestor keeps the page inactive, it is moved to the root for the
		// duration of OnShow. Reparenting keeps world values, so the local rotation, position and
		// scale are put back afterwards.
		if (!base.gameObject.activeInHierarchy)
		{
			transform = base.transform.parent;
			base.transform.parent = null;
		}
		SendMessage("OnShow", instant, SendMessageOptions.DontRequireReceiver);
		if (transform != null)
		{
			base.transform.parent = transform;
			base.transform.localRotation = localRotation;
			base.transform.localPosition = localPosition;
			base.transform.localScale = localScale;
		}
		if (!openGroup)
		{
			// The flag is computed after reattaching, so a page under a still-inactive parent is
			// group-selected instantly.
			GroupSelectMe(!base.gameObject.activeInHierarchy || instant);
		}
	}

	private void ShowFinished()
	{
		onFinishCallback = null;
		SendMessage("OnShowFinished", SendMessageOptions.DontRequireReceiver);
	}

	public void ShowGroup(bool instant = false, bool openAnyway = false)
	{
		ShowInside(true, instant, openAnyway);
	}

	public virtual void Show(bool instant = false, bool openAnyway = false)
	{
		ShowInside(false, instant, openAnyway);
		alreadyShown = true;
	}

	public virtual void Hide(bool instant = false, bool noReaction = false)
	{
		if (!_isShown && (!instant || !base.gameObject.activeSelf))
		{
			return;
		}
		Transform transform = null;
		if (!base.gameObject.activeInHierarchy)
		{
			transform = base.transform.parent;
			base.transform.parent = null;
			instant = true;
		}
		base.gameObject.SetActive(true);
		// A reaction that plays a non-instant animation sends Interrupted, which sets this flag;
		// if none does, the hide is treated as instant. For example, a ShowHide reaction plays its
		// tween backwards, and HideFinish then waits in onFinishCallback until that tween rewinds.
		interrupted = false;
		if (!noReaction)
		{
			SendMessage("OnHide", instant, SendMessageOptions.DontRequireReceiver);
		}
		if (!interrupted)
		{
			instant = true;
		}
		_isShown = false;
		if (instant)
		{
			if (!noReaction)
			{
				HideFinish();
			}
			else
			{
				base.gameObject.SetActive(false);
				// The pack is only destroyed here if the page was shown at least once, which keeps
				// the initial hide in Awake2 from destroying it.
				if ((bool)GetComponentInParent<UIPack>() && destroyWhenHid && alreadyShown)
				{
					UnityEngine.Object.Destroy(GetComponentInParent<UIPack>().gameObject);
					Resources.UnloadUnusedAssets();
				}
			}
		}
		else
		{
			onFinishCallback = HideFinish;
		}
		if (transform != null)
		{
			base.transform.parent = transform;
		}
	}

	private void HideFinish()
	{
		SendMessage("OnHideFinished", SendMessageOptions.DontRequireReceiver);
		base.gameObject.SetActive(false);
		if ((bool)GetComponentInParent<UIPack>() && destroyWhenHid)
		{
			UnityEngine.Object.Destroy(GetComponentInParent<UIPack>().gameObject);
			Resources.UnloadUnusedAssets();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UI.caller.CancelListen("hideEverything", onHideEverything);
	}

	protected override void UnGroupSelect(bool instant = false)
	{
		Hide(instant);
	}
}
