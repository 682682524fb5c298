/*
 * Piñata-style cash bag. It plays a popup sound when created. When popped, it plays a cash sound,
 * turns black, spawns particles and shrinks before pooling itself. After 80 it runs the same
 * finish check as other bags: it stops answering "aBagThere" and broadcasts "canFinish" when no
 * bag remains.
 */
using UnityEngine;
using DG.Tweening;

public class NyanHolidayLikeCashbag : CashBag
{
    // Use this for initialization
    protected override void OnInstantiate()
    {
        base.OnInstantiate();
        AudioController.Play("BB3_SFX_Piniata_Popup");
    }

    protected override void PopMe2()
    {
        AudioController.Play("BB3_SFX_Cash_Bag");
        transform.localScale = new Vector3(1f, 1f, 1f);
        spr.color = new Color(0f, 0f, 0f, 1f);
        // After 0.2 s it shrinks to a quarter with a strong InBack overshoot of 5, then PopMe3
        // pools it.
        pup.Tween("ScaleDown", trans.DOScale(new Vector3(.25f, .25f, 1f), 0.25f).SetDelay(0.2f).SetEase(Ease.InBack, 5f).OnComplete(PopMe3));

        GameHelper.instance.spawnParticlesOffWorld(transform, "enemies/02_particles/NyanPartEaster") ;

        GameMaster.allPlaysPuppet.WaitToDo(delegate
        {
            GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
            if (!GameMaster.caller.Echo("aBagThere"))
            {
                GameHelper.instance.canFinish = true;
                GameMaster.caller.Call("canFinish");
            }
        }, 80);

    }

    protected void PopMe3()
    {
        poolMe();
    }
}
