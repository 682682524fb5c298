/*
 * Follower that, on "callPaypals", leaves the game camera for the UI camera and flies to the
 * "timedDoubleCard" element. It then pools itself, shows the debrief and plays a sound. A trailing
 * child, "palBehind", hangs from it like a weight on a rope of fixed length. It falls under
 * gravity and is pulled back to that length each step, while "pal" rotates to face along the rope.
 * The rope length scales with the transform, so it stays consistent while the scale tweens run.
 */
using UnityEngine;
using DG.Tweening;

public class PayPals : Fairy
{
    bool isRiftEnding;
    Transform thePal;
    /// <summary>
    /// Current rope length between this transform and palBehind, in world units.
    /// </summary>
    float distance;
    /// <summary>
    /// palBehind's velocity, integrated by followPal.
    /// </summary>
    Vector2 palSpeeds;
    /// <summary>
    /// Rope length at scale 1 × the starting x scale. Later lengths are this times the current x
    /// scale.
    /// </summary>
    float firstDistance;
    /// <summary>
    /// This transform's world position after the previous followPal2 step.
    /// </summary>
    Vector3 lastPos;
    Transform thePalBehind;

    void Start()
    {
        Master.caller.Listen("callPaypals", OnCall);
        pup.Listen("RiftEnding", onRiftEnding);
        pup.Listen("mainDied", onMainDied);
        thePal = transform.FindChild("pal");
        thePalBehind = transform.FindChild("palBehind");
        // Example: pal at local (30,40) with x scale 2 gives a rope length of 100.
        distance = ((Vector2)thePal.localPosition).magnitude * transform.localScale.x;
        firstDistance = distance;
    }

    void onRiftEnding()
    {
    }

    void onMainDied()
    {
        // Replaces the follow target with a new object fixed 400 units left of the camera.
        toFollow = new GameObject().transform;
        toFollow.parent = Cameraman.inst.transform;
        toFollow.localPosition = new Vector3(-400, 0f, 0f);
    }

    void OnCall()
    {
        thePal.parent = transform;
        // Steps into Step2Call after 15 on Player1's static puppet.
        PuppetMaster.GetStaticPuppet(GameState.Player1).WaitToDo(Step2Call, 15);
    }

    void Step2Call()
    {
        Vector3 pos = Cameraman.inst.cam.WorldToViewportPoint(transform.position);
        if (GameHelper.instance.reverseScreen)
        {
            pos.x = 1f - pos.x;
        }
        transform.position = UI.camera.ViewportToWorldPoint(pos);
        Vector3 pos2 = transform.position;
        // Puts the pal 70 units in front of the card's depth, matching the depth it flies to.
        pos2.z = (UI.Get("timedDoubleCard").transform.position + new Vector3(0f, 0f, -70f)).z;
        transform.position = pos2;
        transform.localScale *= 1.5f;
        // fix depth
        gameObject.layer = 5;

        lastPos = transform.position;
        // Pops to scale 3 with overshoot. Each update resizes the rope to match the scale.
        PuppetMaster.GetStaticPuppet(GameState.Player1).Tween("tween2", transform.DOScale(new Vector3(3, 3, 1), 0.3f).SetEase(Ease.OutBack).OnUpdate(() => distance = firstDistance * transform.localScale.x));
        // After 0.3 s it moves onto the card with InBack while scaling to 2, then
        // fajitaAtDestination pools it.
        PuppetMaster.GetStaticPuppet(GameState.Player1).Tween("tween",
            transform.DOMove(UI.Get("timedDoubleCard").transform.position + new Vector3(0f, 0f, -70f), 0.5f).OnComplete(fajitaAtDestination).SetDelay(0.3f).SetEase(Ease.InBack),
            transform.DOScale(new Vector3(2, 2, 1), 0.5f).SetEase(Ease.InOutSine).SetDelay(0.3f).OnUpdate(() => distance = firstDistance * transform.localScale.x));
        thePal.gameObject.layer = 5;

        // followPal2 takes over "mainUpdate" in place of the normal follow step.
        pup.SetUpdate(followPal2, "mainUpdate");
    }

    void followPal2()
    {
        // Parent reassignment keeps world position. palBehind is detached while this transform
        // sits at last frame's spot, so it is left where it was instead of moving with the parent.
        // followPal then sees the real movement, and palBehind is reattached.
        Vector3 wasPos = transform.position;
        transform.position = lastPos;
        thePalBehind.parent = transform.parent;
        transform.position = wasPos;
        followPal();
        thePalBehind.parent = transform;
        lastPos = transform.position;
    }

    void fajitaAtDestination()
    {
        pup.Pool();
        Debrief.inst.ShowDebriefShowDoubleTimed2();
        AudioController.Play("BB3_SFX_PesosPals_Activation");
    }

    protected override void FollowBurrito()
    {
        // Same detach-and-reattach around the base follow step as followPal2, so the weight is not
        // dragged with its parent.
        thePalBehind.parent = transform.parent;
        base.FollowBurrito();
        followPal();
        thePalBehind.parent = transform;
        return;
    }

    void followPal()
    {
        Vector2 was = thePalBehind.position;
        // Integrates velocity, adds gravity of −0.2 per step and damps by 0.98 before applying the
        // rope constraint.
        thePalBehind.position += (Vector3)palSpeeds;
        palSpeeds += new Vector2(0f, -.2f);
        palSpeeds *= .98f;
        Vector2 dif = transform.position - thePalBehind.position;
        Vector2 a = dif.normalized;
        // Puts palBehind exactly distance from this transform along their current line. For
        // example, with palBehind at (0,−150) and a rope of 100, it lands at (0,−100). It sits 0.1
        // further in z.
        Vector3 newPos = transform.position - (Vector3)a*distance;
        newPos.z = transform.position.z + 0.1f;
        thePalBehind.position = newPos;

        // rotate
        float angle = Mathf.Atan2(dif.normalized.y, dif.normalized.x) * Mathf.Rad2Deg;
        thePal.rotation = Quaternion.AngleAxis(angle, Vector3.forward);


        dif = (Vector2)newPos - was;
        // Adds 2% of the correction displacement back into velocity so the constraint feeds
        // momentum into the swing.
        palSpeeds += dif * 0.02f;
    }

    void OnDestroy()
    {
        Master.caller.CancelListen("callPaypals", OnCall);
    }
    protected override void OnLaunch()
    {
        base.OnLaunch();
        // Follow tuning that replaces the base values after launch.
        followFrict = 0.76f;
        followForce = 0.05f;
        dist = 100f;
    }
}
