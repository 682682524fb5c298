/*
 * On each enable, after a PuppetMaster wait of 1, switches UILoopScaleWiggle on only during the
 * holiday event.
 */
using UnityEngine;

public class StopWiggleIfNotInHoliday : MonoBehaviour {

	void OnEnable() {
		PuppetMaster.WaitToDo(delegate {
			GetComponent<UILoopScaleWiggle>().enabled = Master.isHolidayEvent;
		}, 1);
	}

}
