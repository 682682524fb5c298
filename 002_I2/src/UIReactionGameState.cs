/*
 * Sets PuppetMaster.gameState to state when the reaction fires and restores the replaced state
 * when it is undone.
 */
using UnityEngine;

public class UIReactionGameState : UIReaction {
	public GameState state;
	private GameState previousState;

	protected override void Awake() {
		interrupt = false;
		base.Awake ();
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		// A tween-only fetch would otherwise overwrite previousState.
		if (onlyFetchTweens) {
			return;
		}
		previousState = PuppetMaster.gameState;
		PuppetMaster.gameState = state;
	}

	protected override void OnUnCalled(bool instant) {
		PuppetMaster.gameState = previousState;
	}
}
