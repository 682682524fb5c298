using UnityEngine;

/// <summary>
/// A bomb card's bomb: flies to the screen like a cash bag, timeDelay seconds late, and blows up
/// instead of paying.
/// </summary>
public class BombLikeCashbag : CashBag {
	public float timeDelay;

	public override void Go() {
		pup.WaitToDo(base.Go, (int)(timeDelay * 60), "bombGo");
	}

	protected override void PopMe2() {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		Puppet.instantiate("MainCharEffects/ExplosionMid", transform.position + new Vector3(0, 0, -30)).GetComponent<Explosion>().init2(0);
		GameHelper.instance.shaker.Shock(0.3f, new Vector2(60, 60), 16, 0.1f);
		poolMe();
		// As for a bag: the last one gone lets the run finish.
		GameMaster.allPlaysPuppet.WaitToDo(() => {
			GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
			if (!GameMaster.caller.Echo("aBagThere")) {
				GameHelper.instance.canFinish = true;
				GameMaster.caller.Call("canFinish");
			}
		}, 40);
	}
}
