/*
 * Drives one DOTween animation for a UI item in response to state messages such as OnShow, OnHide,
 * OnSelect and OnHighlight. The trigger picks the messages it answers; bilateral triggers play the
 * tween forward on one message and backwards on the opposite one. Subclasses build the tween in
 * OnCalled. When it ends, OnComplete sends ReactionFinished to myItem, but only if no sibling
 * reaction with interrupt set is still running. The shared Freeze and Unfreeze signals pause and
 * resume the tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class UIReaction : MonoBehaviour
{
	public ReactionTrigger trigger;

	public ReactionCondition condition;

	protected GameObject myItem;

	protected Tweener tween;

	private bool playing;

	protected bool reacting;

	protected bool doAnyway;

	protected bool interrupt = true;

	protected virtual void Awake()
	{
		// myItem defaults to this GameObject unless it is already set or a UIClassModel is
		// present.
		if (myItem == null && GetComponent<UIClassModel>() == null)
		{
			SetMyItem(base.gameObject);
		}
		UI.caller.Listen("Freeze", OnFreeze);
		UI.caller.Listen("Unfreeze", OnUnFreeze);
	}

	private void OnUnFreeze()
	{
		if (tween != null && playing)
		{
			tween.Play();
		}
	}

	private void OnFreeze()
	{
		if (tween != null)
		{
			// Remembers whether the tween was running, so Unfreeze resumes only tweens that were
			// actually playing.
			playing = tween.IsPlaying();
			tween.Pause();
		}
	}

	protected virtual void OnCalled(bool instant, bool onlyFetchTweens = false)
	{
	}

	private bool isBilateral
	{
		get
		{
			return trigger == ReactionTrigger.HighlightUnHighlight || trigger == ReactionTrigger.ShowHide || trigger == ReactionTrigger.SelectUnselect;
		}
	}

	private void OnCalledWrapped(bool instant)
	{
		if (ConditionNotMet(instant))
		{
			return;
		}
		CancelMyPeers();
		reacting = true;
		// A tween still held, for example one left after a backward play, is replayed forward
		// rather than rebuilt through OnCalled.
		if (tween != null)
		{
			tween.PlayForward();
			tween.OnComplete(OnComplete);
			return;
		}
		OnCalled(instant);
		if (tween != null)
		{
			tween.OnComplete(OnComplete);
			if (instant)
			{
				tween.Complete();
			}
		}
	}

	/// <summary>
	/// Returns false when the reaction may run: Always runs every time, Instant runs only for
	/// instant calls, and NonInstant runs only for animated ones. For example, NonInstant with
	/// instant set to true returns true and skips the call. The reverse path does not check this.
	/// </summary>
	protected bool ConditionNotMet(bool instant)
	{
		if (condition == ReactionCondition.Always)
		{
			return false;
		}
		if (condition == ReactionCondition.Instant && instant)
		{
			return false;
		}
		if (condition == ReactionCondition.NonInstant && !instant)
		{
			return false;
		}
		return true;
	}

	private void OnCalledReverseWrapped(bool instant)
	{
		CancelMyPeers();
		reacting = true;
		if (tween != null)
		{
			tween.PlayBackwards();
			tween.OnRewind(OnComplete);
			return;
		}
		// With onlyFetchTweens set, the subclass only builds its tween. When animated, the tween
		// jumps to 0.02 seconds before its end and plays back to the start. When instant, it is
		// rewound to the start and killed. With no tween at all, OnUnCalled handles the reverse.
		OnCalled(instant, true);
		if (tween != null)
		{
			tween.OnRewind(OnComplete);
			if (!instant)
			{
				tween.Goto(tween.Duration() - 0.02f);
				tween.PlayBackwards();
				return;
			}
			tween.Rewind();
			tween.Kill();
			tween = null;
		}
		else
		{
			OnUnCalled(instant);
		}
	}

	protected virtual void OnUnCalled(bool instant)
	{
	}

	private void CancelMyPeers()
	{
		UIReaction[] components = GetComponents<UIReaction>();
		int num = components.Length;
		Type type = GetType();
		while (num-- > 0)
		{
			UIReaction uIReaction = components[num];
			// Stops every reaction of exactly the same runtime type on this object. Bilateral
			// triggers leave themselves running so their tween can reverse, while one-way triggers
			// stop their own tween too, so the next call rebuilds it.
			if (!(type != uIReaction.GetType()) && (!isBilateral || uIReaction != this))
			{
				uIReaction.KillCall();
			}
		}
	}

	private void KillCall()
	{
		if (tween != null)
		{
			// The completion callback is detached first so that stopping the tween does not report
			// ReactionFinished. KillCall leaves values where they are, while EndCall jumps them to
			// the end state.
			tween.OnComplete(null);
			tween.Kill();
			tween = null;
			reacting = false;
		}
	}

	protected virtual void EndCall()
	{
		if (tween != null)
		{
			tween.OnComplete(null);
			tween.Complete();
			tween = null;
			reacting = false;
		}
	}

	protected virtual void OnComplete()
	{
		reacting = false;
		UIReaction[] components = GetComponents<UIReaction>();
		// ReactionFinished is held back while another reaction on this object that sets interrupt
		// is still reacting; the last one to finish sends it.
		bool flag = true;
		int num = components.Length;
		while (num-- > 0)
		{
			if (components[num].reacting && components[num].interrupt)
			{
				flag = false;
				break;
			}
		}
		if (flag)
		{
			myItem.SendMessage("ReactionFinished", SendMessageOptions.DontRequireReceiver);
		}
		tween = null;
	}

	private void OnHighlight(bool instant)
	{
		if (trigger == ReactionTrigger.UnHighlight)
		{
			EndCall();
		}
		if (trigger == ReactionTrigger.Highlight || trigger == ReactionTrigger.HighlightUnHighlight)
		{
			OnCalledWrapped(instant);
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void OnUnHighlight(bool instant)
	{
		if (trigger == ReactionTrigger.UnHighlight || trigger == ReactionTrigger.HighlightUnHighlight)
		{
			if (trigger == ReactionTrigger.UnHighlight)
			{
				OnCalledWrapped(instant);
			}
			else
			{
				OnCalledReverseWrapped(instant);
			}
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void OnSelect(bool instant)
	{
		if (trigger == ReactionTrigger.Select || trigger == ReactionTrigger.SelectUnselect)
		{
			OnCalledWrapped(instant);
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void OnUnSelect(bool instant)
	{
		if (trigger == ReactionTrigger.UnSelect || trigger == ReactionTrigger.SelectUnselect)
		{
			if (trigger == ReactionTrigger.UnSelect)
			{
				OnCalledWrapped(instant);
			}
			else
			{
				OnCalledReverseWrapped(instant);
			}
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void OnShow(bool instant)
	{
		if (trigger == ReactionTrigger.Show || trigger == ReactionTrigger.ShowHide)
		{
			OnCalledWrapped(instant);
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void OnHide(bool instant)
	{
		if (trigger == ReactionTrigger.Hide || trigger == ReactionTrigger.ShowHide)
		{
			if (trigger == ReactionTrigger.Hide)
			{
				OnCalledWrapped(instant);
			}
			else
			{
				OnCalledReverseWrapped(instant);
			}
			if (!instant)
			{
				InterruptIfNeeded();
			}
		}
	}

	private void InterruptIfNeeded()
	{
		if (interrupt)
		{
			myItem.SendMessage("Interrupted", SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void SetMyItem(GameObject obj)
	{
		myItem = obj;
	}

	private void OnDisable()
	{
		// doAnyway skips the pause, so the tween keeps running while the object is disabled.
		if (!(tween == null) && !doAnyway)
		{
			playing = tween.IsPlaying();
			tween.Pause();
		}
	}

	private void OnHideFinished()
	{
		// Drops the reference without touching the tween, so the next forward call rebuilds it
		// through OnCalled.
		tween = null;
	}

	private void OnEnable()
	{
		if (!(tween == null) && playing)
		{
			tween.Play();
		}
	}
}
