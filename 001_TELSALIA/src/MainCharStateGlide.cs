/*
 * Once the character is falling faster than -23 and not stomping, the glide latches and cuts vY by
 * 30% each update. A click, a landing or the 120 timer ends it.
 */
using UnityEngine;

public class MainCharStateGlide : MainCharState {

	bool gliding = false;

	public override void OnUpdate ()
	{
		base.OnUpdate ();
		if (!myChar.stomping) {
			if (gliding || myChar.vY < -23) {
				gliding = true;
				myChar.vY *= 0.7f;
			}
		}
	}

	#region implemented abstract members of MainCharState

	public override void OnLandOnGummy (BasicEnemy enem)
	{
		if (gliding)
			myChar.QuitSpecial();
		base.OnLandOnGummy (enem);
	}

	public override void OnClick ()
	{
		myChar.QuitSpecial();
		base.OnClick ();
	}

	public override void OnLand ()
	{
		myChar.QuitSpecial();
		base.OnLand ();
	}

	public override void OnStart ()
	{
		base.OnStart ();
		// Launches at no less than 44, so the glide begins only on the later fall.
		myChar.vY = Mathf.Max(myChar.vY, 44);
		pup.WaitToDo(Finish, 120, "endUmbrella");
	}

	void Finish() {
		myChar.QuitSpecial();
	}

	public override void OnFinish ()
	{
		base.OnFinish ();
		pup.CancelWaitToDo("endUmbrella");
	}

	#endregion
}
