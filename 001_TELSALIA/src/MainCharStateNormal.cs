/*
 * Default state; on finish it clears all three stomp flags before the base cleanup.
 */
using UnityEngine;

public class MainCharStateNormal : MainCharState {
	
	public override void OnFinish() {
		myChar.stomping = myChar.wasStomping = myChar.fallStomping = false;
		base.OnFinish();
	}


}
