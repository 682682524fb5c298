/*
 * A reward bag flies to a screen point under the camera, flashes, pops, pays its money to the main
 * character in pulses, then shrinks back into the pool. OnInstantiate starts Go, whose scale tween
 * ends in PopMe. PopMe waits and then runs PopMe2, which schedules the payouts, the scale-down
 * that calls poolMe, and the finish check. While a bag is live it answers the "aBagThere" echo and
 * keeps GameHelper.canFinish false.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class CashBag : BasicSimpleEntity
{
    public float money;

    public Vector2 posToGo;

    protected virtual void OnInstantiate()
    {
        base.OnInstantiate();

        trans.localScale = Vector3.one;

        spr.color = new Color(0, 0, 0, 1);

        Go();

        GameHelper.instance.canFinish = false;

        // The echo registration is what lets another bag's finish check in PopMe2 see that this
        // bag is still live.
        GameMaster.caller.ListenEcho("aBagThere", onBagThere);
        GameMaster.caller.Listen("RiftFinish", OnRiftFinish);
    }

    private void OnRiftFinish()
    {
        time.FinishTimeScale();
    }

    int numSkip;

    protected bool onBagThere()
    {
        return true;
    }

    protected virtual void PopMe()
    {
        pup.WaitToDo(PopMe2, 10, "pop");
    }
    protected virtual void PopMe2()
    {
        AudioController.Play("BB3_SFX_Cash_Bag");

        GameObject popupObj = Puppet.instantiate("MainCharEffects/popup", transform.position + new Vector3(0, 0, -100), null);
        popupObj.transform.parent = transform.parent;

        popupObj.GetComponent<Popup>().text = UI.spacify((int)money);

        numSkip = 0;

        spr.color = new Color(0, 0, 0, 1);

        // numSkip starts at 0, so the first update pays out. It then resets to 3 and counts down,
        // so every fourth update pulses the scale and pays 10% of money. Four such payouts plus
        // the 60% below would make up the full amount.
        pup.SetLimitedUpdate(() =>
        {
            if (numSkip-- <= 0)
            {
                numSkip = 3;
                transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                pup.Tween("pop", transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f));
                MainChar.instance.receiveGolds(money * 0.1f, transform, false, true);
            }
        }, "updateMeMoney", 15, UpdatePhase.Update);

        pup.WaitToDo(() =>
        {
            MainChar.instance.receiveGolds(money * 0.6f, transform, false, true);
            pup.Tween("ScaleDown", trans.DOScale(new Vector3(0f, 0f, 0f), 0.25f).SetEase(Ease.InBack, 5f).OnComplete(()=>poolMe()).SetDelay(0.20f));
        }, 15);

        // This is scheduled on the shared allPlaysPuppet, so it still fires after this bag has
        // pooled. The bag drops its own echo first, and canFinish is raised only if no other bag
        // still answers.
        GameMaster.allPlaysPuppet.WaitToDo(()=>
        {
            GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
            if (!GameMaster.caller.Echo("aBagThere"))
            {
                GameHelper.instance.canFinish = true;
                GameMaster.caller.Call("canFinish");
            }
        }, 40);
    }

    protected virtual void poolMe()
    {
        pup.Pool();
    }

    void OnPool()
    {
        GameMaster.caller.CancelListen("RiftFinish", OnRiftFinish);
    }

    public virtual void Go()
    {        
        transform.parent = GameHelper.instance.camera.transform;

        Vector3 newPos = posToGo;

        // Each axis gets an integer offset from -100 to 99.
        newPos.x += UnityEngine.Random.Range(-100, 100);
        newPos.y += UnityEngine.Random.Range(-100, 100);
        newPos.z = 300;

        pup.Tween("WhiteFlash", spr.DOSpriteColor(new Color(0.7f, 0.7f, 0.7f), 0.3f).SetEase(Ease.OutQuad).SetDelay(0.65f), 
            trans.DOScale(new Vector3(0.7f, 0.7f, 1f), 0.3f).SetEase(Ease.OutQuad).OnComplete(PopMe).SetDelay(0.65f));

        pup.Tween("MoveCenter", trans.DOLocalMove(newPos, 0.7f).SetEase(Ease.OutBack, 2.1f), transform.DORotate(new Vector3(0,0,-360), 0.7f, RotateMode.FastBeyond360));
    }
}
