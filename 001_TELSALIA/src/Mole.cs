/*
 * Moves a mole enemy left each update, by 30 per step or 18 when golden, on top of the shared
 * scroll drift. Meanwhile an inner child bobs and tilts in an endless two-tween loop. Golden moles
 * show a diamond child, trigger a focus once per spawn when the main character comes near, and
 * call GoldenMoleMissed at or past x -450.
 */
using UnityEngine;
using DG.Tweening;

public class Mole : BasicEnemy {

    bool leading;
    ParticleSystem part;
    Transform insideShake;
    /// <summary>
    /// Records whether the particles were paused at disable time, so that OnEnable resumes only
    /// particles that were playing.
    /// </summary>
    bool partWasPaused;

    public bool isGolden;

    bool slowed;

    protected override void Awake() {
        insideShake = transform.Find("inside").transform;
        base.Awake();
    }

    int myId;
    DG.Tweening.Tweener twe;

    Ease easeType;
    float tweenTime;

    GameObject diamondMole;

    public override void OnInstantiate() {
        base.OnInstantiate();

        easeType = Ease.InOutQuad;
        // Starts the bob loop. startWavingAgain moves the inner child to local y -2 and on
        // completion calls startWaving, which moves it to +2 and calls back, so the two keep
        // alternating until the tweens are cancelled. Each step also tilts the child to minus or
        // plus 0.66 degrees in two thirds of the move time.
        tweenTime = 0.15f;
        startWavingAgain();
        if (isGolden) {
            diamondMole = trans.FindChild("inside/diamond").gameObject;
            diamondMole.SetActive(true);
        }
        if (part == null) part = GetComponentInChildren<ParticleSystem>();
        if (part != null) {
            part.Clear();
            part.Play();
        }
        slowed = false;

        transform.parent = null;

        init2(1);

        pup.CancelListen("doorCovered", pup.Pool);
    }

    public override void update() {
        if (isGolden) {
            // This call runs on every update while the mole stays at or left of -450.
            if (transform.position.x <= -450) {
                GameMaster.caller.Call("GoldenMoleMissed");
            }
            vX = -18;
        } else
            vX = -30;

        if (isGolden) {
            Vector2 dis = MainChar.instance.transform.position - transform.position;
            // The vertical gap counts 1.2 times. For example, 300 across and 300 up gives 300 and
            // 360, a distance of about 469, which is not yet within 400.
            dis.y *= 1.2f;
            if (dis.magnitude < 400 && !slowed) {
                slowed = true;
                MainChar.instance.FocusOnBurrito(1f, 0.2f);
            }
        }

        base.update();
        if (!isDead) {
            x += GameHelper.instance.generalSpeed * Time.smoothDeltaTime / 0.016666f * time.timeScale;
        }
    }

    void OnDisable() {
        if (part != null) {
            partWasPaused = part.isPaused;
            part.Stop();
        }
    }

    void OnEnable() {
        // part stays null until OnInstantiate looks it up, so this check skips Play before then.
        if (!partWasPaused && part) {
            part.Play();
        }
    }

    void startWaving() {
        pup.Tween("wavingMole", insideShake.DOLocalMoveY(2, tweenTime).SetEase(easeType).OnComplete(startWavingAgain));
        pup.Tween("rotingMole", insideShake.DORotate(new Vector3(0, 0, 0.66f), tweenTime * 0.66f).SetEase(Ease.InQuad));
    }

    void startWavingAgain() {
        pup.Tween("wavingMole", insideShake.DOLocalMoveY(-2, tweenTime).SetEase(easeType).OnComplete(startWaving));
        pup.Tween("rotingMole", insideShake.DORotate(new Vector3(0, 0, -0.66f), tweenTime * 0.66f).SetEase(Ease.InQuad));
    }

    public override void getSmashed() {
        if (isGolden) {
            AudioController.Play("BB3_SFX_Wizard_Impact"); diamondMole.SetActive(false);
        }

        base.getSmashed();
    }

    public override void die() {
        MissionMaster2.Call("molegummyKilled");
        if (!isGolden) {
            GameHelper.instance.spawnParticles(this, "enemies/02_particles/DrillMoleSmallPart");
        } else {
            GameHelper.instance.spawnParticles(this, "enemies/02_particles/DrillMoleBigPart");
        }

        base.die();
    }
}
