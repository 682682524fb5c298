using System;

/// <summary>
/// A page whose show and hide are played by a GAF clip: the clip's next stop event ends the
/// page's reaction, as a tween's end does for other pages.
/// </summary>
public class GAFForPage : UIPage {
	public MovieClip mc;

	protected virtual void Awake() {
		if (mc == null) mc = GetComponentInChildren<MovieClip>();
		Awake2();
	}

	protected virtual void OnShow(bool instant) {
		mc.OnStopFromEvent = OnReactionFinished;
		mc.Play();
	}

	/// <summary>
	/// An animated hide waits for the clip (the page's subclass plays its hide part).
	/// </summary>
	protected virtual void OnHide(bool instant) {
		if (instant) return;
		interrupted = true;
		mc.OnStopFromEvent = OnReactionFinished;
	}

	protected virtual void OnHideFinished() {
		OnReactionFinished();
	}

	protected void OnReactionFinished() {
		mc.OnStopFromEvent = null;
		if (onFinishCallback != null) {
			Action a = onFinishCallback;
			onFinishCallback = null;
			a();
		}
	}
}
