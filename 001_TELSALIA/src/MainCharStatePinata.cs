using UnityEngine;

/// <summary>
/// Pinata gummy: a big jump carrying the pinata; on landing (or after pinataTime ticks) the state
/// ends and drops the pinata reward bag.
/// </summary>
public class MainCharStatePinata : MainCharState {
	const int pinataTime = 120;

	public override void OnStart() {
		MissionMaster2.Call("startSpecial");
		AudioController.Play("BB3_SFX_Piniata_Popup");
		base.OnStart();
		myChar.inNormalState = false;
		myChar.vY = Mathf.Max(myChar.vY, 45);
		pup.WaitToDo(myChar.QuitSpecial, pinataTime, "endPinata");
	}

	public override void OnLand() {
		myChar.QuitSpecial();
		base.OnLand();
	}

	public override void OnFinish() {
		pup.CancelWaitToDo("endPinata");
		MissionMaster2.Call("specialFinished");
		myChar.SpawnPinataLikeCashbag(myChar.transform.position);
		base.OnFinish();
	}
}
