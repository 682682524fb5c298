/*
 * Cashbag variant that pops like a pinata. When popped, it spawns a pinata fairy and returns to
 * the pool. If no other bag answers "aBagThere", it lets the game finish.
 */
using UnityEngine;
using DG.Tweening;

public class PinataLikeCashbag : CashBag {

    protected override void OnInstantiate()
	{
		base.OnInstantiate();
		AudioController.Play("BB3_SFX_Piniata_Popup");
		// The "power" child is shown only when the sp stat is set.
		if((bool)SaveObject.Get<KongStats>().sp)
			transform.FindChild("power").GetComponent<Renderer>().enabled = true;
		else
			transform.FindChild("power").GetComponent<Renderer>().enabled = false;
	}

	protected override void PopMe2()
	{
		transform.localScale = new Vector3(1, 1, 1);
		spr.color = new Color(0, 0, 0, 1);
		pup.Tween("ScaleDown", trans.DOScale(new Vector3(0.25f, 0.25f, 1), 0.25f).SetEase(Ease.InBack, 5).OnComplete(PopMe3).SetDelay(0.2f));

		GameHelper.instance.spawnParticles(transform, "enemies/02_particles/PinataParticle", 0, 0, 0, 0, false);

		#region "Master"
		

		// After a delay of 80 in the late phase, this bag stops answering "aBagThere". If no other
		// listener then answers, the level is marked as able to finish and "canFinish" is
		// broadcast.
		GameMaster.allPlaysPuppet.WaitToDo(()=>
		{
			GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
			if(!GameMaster.caller.Echo("aBagThere"))
			{
				GameHelper.instance.canFinish = true;
				GameMaster.caller.Call("canFinish");
			}
		}, 80, phase: UpdatePhase.Late);
		#endregion
	}

	/// <summary>
	/// Runs when the scale-down ends; the fairy is placed one unit further along z than the bag.
	/// </summary>
	protected void PopMe3()
	{
		Puppet.instantiate("fairies/Pinata", transform.position + new Vector3(0, 0, 1));
		poolMe();
	}
}
