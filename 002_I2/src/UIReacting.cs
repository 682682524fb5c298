/*
 * Receives the Interrupted and ReactionFinished messages; the finish callback is cleared before it
 * runs, so it runs once.
 */
using System;

public class UIReacting : UIItem
{
	protected Action onFinishCallback;

	protected bool interrupted;

	private void ReactionFinished()
	{
		if (onFinishCallback != null)
		{
			Action action = onFinishCallback;
			onFinishCallback = null;
			action();
		}
	}

	private void Interrupted()
	{
		interrupted = true;
	}
}
