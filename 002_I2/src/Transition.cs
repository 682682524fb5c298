/*
 * Shows this page, runs the stored action when showing finishes, then schedules Hide with delay 2.
 */
using UnityEngine;

public class Transition : UIPage {
	private System.Action transitAction;

	public void TransitTo(System.Action act) {
		transitAction = act;
		Show ();
	}

	void OnShowFinished() {
		transitAction ();
		PuppetMaster.WaitToDo (() => { 
			Hide ();
		}, 2);
	}
}
