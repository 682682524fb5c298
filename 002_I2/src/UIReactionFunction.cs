/*
 * When the reaction fires, calls a method on UI.FPI that was found by name through reflection,
 * either at once or after time seconds. The method receives the item's UIItem as its only argument
 * when the item has one, and no arguments otherwise.
 */
using UnityEngine;
using System.Reflection;
using DG.Tweening;

public class UIReactionFunction : UIReaction {
	public string function;
	public float time;
	private MethodInfo SF;
	private Object fpi;
	private UIItem item;
	private float boo;

	protected override void Awake () {
		interrupt = time > 0;
		fpi = UI.FPI;
		SF = fpi.GetType().GetMethod(function);
		base.Awake();
		if (trigger == ReactionTrigger.Hide) {
			doAnyway = true;
		}
	}

	public override void SetMyItem(GameObject obj) {
		base.SetMyItem (obj);
		item = obj.GetComponent<UIItem> ();
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		if (ConditionNotMet(instant)) {
			return;
		}
		if (SF == null) {
			return;
		}
		
		if (time > 0) {
			// boo is tweened toward 1 only so that CallFunction runs after time seconds; its value
			// is never read anywhere else.
			tween = DOTween.To(() => {return boo;}, x => boo = x, 1, time).OnComplete(CallFunction);
		} else {
			CallFunction();
		}
	}

	private void CallFunction() {
		if (item != null) {
			SF.Invoke(fpi, new UIItem[]{item});
		} else {
			SF.Invoke(fpi, null);
		}
	}

	protected override void OnComplete() {
		CallFunction ();
		base.OnComplete();
	}
}
