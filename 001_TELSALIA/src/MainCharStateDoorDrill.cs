/*
 * Gives the character a lifted start and a generalSpeed that eases from 50 to 20, quitting the
 * special when that tween completes or when a ThroughDoor event arrives. Each click adds 2 to vY,
 * and every update damps vY by 10 percent.
 */
using UnityEngine;
using DG.Tweening;

public class MainCharStateDoorDrill : MainCharState {

	public MainCharStateDoorDrill () {}

	public override void OnStart () {
		base.OnStart ();
		myChar.vY = 20f;
		myChar.y += 5f;
		myChar.generalSpeed = 50f;
		pup.Tween ("drillBoost", DOTween.To (()=> myChar.generalSpeed, x => myChar.generalSpeed = x, 20f, 2f).SetEase (Ease.OutQuint).OnComplete (myChar.QuitSpecial));
		pup.RegisterControl( InputPhase.Button, ControllerButton.MOUSE, GoDown, "click", 30, 15);
		pup.Listen("ThroughDoor",myChar.QuitSpecial);
	}
	private void GoDown() {
		myChar.vY += 2f;
	}
	public override void OnUpdate () {
		base.OnUpdate ();
		myChar.vY *= 0.9f;
	}
	public override void OnFinish ()
	{
		pup.CancelListen("ThroughDoor",myChar.QuitSpecial);
		pup.CancelTween("drillBoost");
	}
}
