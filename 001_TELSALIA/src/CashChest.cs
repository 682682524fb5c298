/*
 * A chest variant of the cash bag plays a sound, sparkle particles and a light flash, lands
 * exactly on posToGo with no random spread, and plays an unlock animation before it bursts. It
 * reuses the bag's popup and payout through base.PopMe2, and it delays pooling until its particles
 * have died out.
 */
using UnityEngine;
using DG.Tweening;

public class CashChest : CashBag
{
    tk2dSprite chestLight;

    ParticleSystem chestParticles;

    bool waitTillParticlesOver;

    protected override void Awake()
    {
        // Requires children named "light" and "sparkleWizardParticler"; FindChild returns null for
        // a missing child, and the GetComponent call on it would then throw.
        chestLight = trans.FindChild("light").GetComponent<tk2dSprite>();
        chestParticles = trans.FindChild("sparkleWizardParticler").GetComponent<ParticleSystem>();
        base.Awake();
    }

    protected override void OnInstantiate()
    {
        AudioController.Play("BB3_SFX_Wizard_Chest_Open");
        // Arms the one-shot particle wait in poolMe for this spawn.
        waitTillParticlesOver = true;
        chestParticles.Play();
        anim.Play("close");
        // new Color() has zero alpha, so the light stays hidden until PopMe2 lights it.
        chestLight.color = new Color();
        base.OnInstantiate();
    }

    protected override void PopMe()
    {
        pup.WaitToDo(PopMe2, 15, "pop");        
    }
    protected override void PopMe2()
    {
        anim.Play("open");
        chestLight.color = new Color(0, 0, 0, 1);

        pup.Tween("fadeLight", chestLight.DOSpriteColor(new Color(0, 0, 0, 0), 0.25f).SetEase(Ease.InCirc).SetDelay(0.15f));
        base.PopMe2();
    }

    public override void Go()
    {
        // The finish check here runs at 20, and base.PopMe2 later schedules its own check at 40.
        // Each check cancels this chest's echo before it asks.
        pup.WaitToDo(() => { anim.Play("unlock"); }, 38, "unlockChestBeforeBurst");
        transform.parent = GameHelper.instance.camera.transform;

        Vector3 newPos = posToGo;
        newPos.z = 300;

        pup.Tween("WhiteFlash", spr.DOSpriteColor(new Color(0.7f, 0.7f, 0.7f), 0.3f).SetEase(Ease.OutQuad).SetDelay(0.65f),
            trans.DOScale(new Vector3(0.7f, 0.7f, 1f), 0.3f).SetEase(Ease.OutQuad).OnComplete(PopMe).SetDelay(0.65f));

        pup.Tween("MoveCenter", trans.DOLocalMove(newPos, 0.7f).SetEase(Ease.OutBack, 2.1f), transform.DORotate(new Vector3(0, 0, -360), 0.7f, RotateMode.FastBeyond360));

        GameMaster.allPlaysPuppet.WaitToDo(() =>
        {
            GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
            if (!GameMaster.caller.Echo("aBagThere"))
            {
                GameHelper.instance.canFinish = true;
                GameMaster.caller.Call("canFinish");
            }
        }, 20);
    }

    /// <summary>
    /// Only the first call after a spawn acts: it stops emission, polls every update until the last
    /// particle is gone, and pools after 60 anyway. Later calls do nothing until OnInstantiate
    /// re-arms the flag.
    /// </summary>
    protected override void poolMe()
    {
        if (waitTillParticlesOver)
        {
            waitTillParticlesOver = false;
            chestParticles.Stop();

            pup.SetUpdate(checkParticleOver, "waitTillNoMoreParticles");
            pup.WaitToDo(pup.Pool, 60);
        }
    }

    void checkParticleOver()
    {
        if (!chestParticles.IsAlive())
        {
            pup.Pool();
        }
    }
}
