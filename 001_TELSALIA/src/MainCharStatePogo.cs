using UnityEngine;

/// <summary>
/// Puncheus pilot (pogo gummy): for pogoTime ticks the wrestler bounces on a punching glove. Every
/// gummy or victim landed on punches him up again with a little speed, the ground bounces him
/// without slowing him, and five hits make a success.
/// </summary>
public class MainCharStatePogo : MainCharState {
	const int pogoTime = 300;
	const int hitsToWin = 5;
	int hits;

	public override void OnStart() {
		MissionMaster2.Call("startSpecial");
		MissionMaster2.Call("inPuncheus");
		base.OnStart();
		myChar.inNormalState = false;
		hits = 0;
		pup.WaitToDo(myChar.QuitSpecial, pogoTime, "endPogo");
		pup.WaitToDo(delegate {
			Puppet.instantiate("enemies/02_particles/pogoPartGummy", myChar.transform.position).GetComponent<EnemyVictim>().Start2(false, false, true);
		}, 2);
	}

	/// <summary>
	/// enem is null for a thrown victim; a hit on a flying gummy counts as a high hit.
	/// </summary>
	public override void OnLandOnGummy(BasicEnemy enem) {
		hits++;
		MissionMaster2.Call("puncheusPilotHit");
		if (enem != null && !enem.isGroundEnemy) MissionMaster2.Call("puncheusPilotHitHigh");
		if (hits == hitsToWin) Success();
		myChar.receiveVerticalBoost(GummyStats.pogoVertical * 0.5f, Random.Range(27, 30), false, true);
		myChar.receiveHorizontalBoost(GummyStats.pogoHorizontal * 0.1f, 0.5f, true);
	}

	public override void BounceOnGround() {
		myChar.vY = myChar.calcFinalRebound(Random.Range(27, 30));
	}

	public override void Success() {
		MissionMaster2.Call("puncheusPilotSuccess");
		base.Success();
	}

	public override void OnFinish() {
		pup.CancelWaitToDo("endPogo");
		MissionMaster2.Call("outPuncheus");
		MissionMaster2.Call("specialFinished");
		myChar.receiveVerticalBoost(GummyStats.pogoVertical * 0.33f, Random.Range(22, 25), false, true);
		myChar.receiveHorizontalBoost(GummyStats.pogoHorizontal * 0.33f, 0.5f, true);
		base.OnFinish();
	}
}
