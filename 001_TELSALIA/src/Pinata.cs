/*
 * Follower piñata that registers echo answers for "alreadyPinata", always true, and "usePinata".
 * It launches itself after 25, and its sprite depends on KongStats.sp. When used, it stops
 * following, moves to the UI camera and flies to a fixed offset from the camera, then shows the
 * piñata prompt and pools itself. Both echoes are cancelled when it is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class Pinata : Fairy
{
    // Use this for initialization
    protected override void OnInstantiate()
    {
        base.OnInstantiate();
        GameMaster.caller.ListenEcho("alreadyPinata", returnTrue);
        GameMaster.caller.ListenEcho("usePinata", OnUseBomb);
        pup.WaitToDo(delegate
        {
                OnLaunch();
            },
            25
        );
        if (SaveObject.Get<KongStats>().sp)
        {
            spr.SetSprite("fee_pinataPower");
        }
        else
        {
            spr.SetSprite("fee_pinata");
        }
    }

    bool returnTrue()
    {
        return true;
    }

    bool OnUseBomb()
    {
        pup.SetUpdate(null, "mainUpdate");

        // Viewport mapping from the game camera to the UI camera. With reverseScreen, x is
        // mirrored.
        Vector3 pos = Cameraman.inst.cam.WorldToViewportPoint(transform.position);
        if (GameHelper.instance.reverseScreen)
        {
            pos.x = 1f - pos.x;
        }
        transform.position = UI.camera.ViewportToWorldPoint(pos);
        transform.localScale *= 1.5f;
        // fix depth
        gameObject.layer = 5;
        // Moves 100 units toward the camera, along local z, after switching to the UI layer.
        transform.Translate(0f, 0f, -100f);
        PuppetMaster.GetStaticPuppet(GameState.Player1).WaitToDo(delegate
        {
            pup.SetUpdate(null, "mainUpdate");
        }, 15);
        // Both scale targets read localScale when created, after the 1.5 boost. Starting from 1,
        // the scale goes 1.5, then 0.75, then 1.875.
        pup.Tween("tween2", transform.DOScale(new Vector3(transform.localScale.x * 0.5f, transform.localScale.y * 0.5f, 1), 0.2f).SetEase(Ease.OutBack));
        pup.Tween("tween",
            transform.DOLocalMove(
                UI.camera.transform.position + new Vector3(5.780518f, -18.33899f),
                0.5f
            ).
            OnComplete(atDestination).
            SetDelay(0.3f).
            SetEase(Ease.InBack),

            transform.DOScale(
                new Vector3(transform.localScale.x * 1.25f, transform.localScale.y * 1.25f, 1),
                0.5f
            ).
            SetEase(Ease.InSine).
            SetDelay(0.3f)
        );
        // Returning true tells the echo caller the piñata was used.
        return true;
    }

    void atDestination()
    {
        FPI.inst.ShowPinataAsk(null);
        pup.Pool();
    }

    protected override void OnLaunch()
    {
        base.OnLaunch();
        followFrict = 0.76f;
        followForce = 0.05f;
        dist = 150f;
        // The dist of 150 is larger than the 100 PayPals uses. launched is reset to false after
        // the base launch.
        launched = false;
    }

    void OnDestroy()
    {
        GameMaster.caller.CancelListenEcho("alreadyPinata", returnTrue) ;
        GameMaster.caller.CancelListenEcho("usePinata", OnUseBomb);
    }
}
