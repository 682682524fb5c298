/*
 * Drives a card enemy through a scripted reveal round. It pops in and flies to one of three
 * heights around the main character. It is then knocked back along a random three-leg path to a
 * final slot, and finally slides toward the player with its collider live. Begin must run after
 * OnInstantiate to fix the slots; destinationSlot 0 makes the good card and any other value makes
 * a bomb. Timed steps chain through pup.WaitToDo and tween OnComplete callbacks: Begin,
 * getSmashed2, KickBack, FindNewY, MoveForwardIn. Hitting a live card runs Discover, which either
 * turns a good card into a prize ticket or releases a bomb, and calls the DiscoverCard and
 * DiscoverGoodCard events that other cards listen for after MoveForwardIn.
 */
using UnityEngine;
using DG.Tweening;

public class GenieCard : BasicEnemy {
    float startingY;
    int hitTaken;
    bool movingTowardPlayer;
    float increaseSpdBag;
    bool slowed;
    int totalHitToTake = 3;
    bool initial, finishing;
    int wentWhere;
    bool lastHitSuccess;
    Vector3 moveTo;
    /// <summary>
    /// In Begin, destinationSlot picks the first stop: 0 is centre and good, 1 is below, 2 is
    /// above. In FindNewY, destinationSlot1, destinationSlot2 and finalSlot pick the heights of the
    /// three legs.
    /// </summary>
    int destinationSlot;
    bool isGood;
    /// <summary>
    /// Seconds left of FindNewY's 2 second window once the path is planned; MoveForwardIn waits
    /// this long.
    /// </summary>
    float restOfTime;
    int finalSlot;
    float moveYStart;
    int destinationSlot2;
    int destinationSlot1;

    Transform contained, container, glow;
    protected override void Awake() {
        base.Awake();
        doesntGiveMoney = true;
        // The three children are looked up by name once. Begin later scales container and glow up
        // from zero and swaps the sprite on contained.
        contained = transform.FindChild("contained");
        container = transform.FindChild("container");
        glow = transform.FindChild("glow");
    }

    public override void OnInstantiate() {
        base.OnInstantiate();
        spr.enabled = true;
        hitTaken = wentWhere = 0;
        increaseSpdBag = 6.0f;
        initial = true;
        slowed = false;
        movingTowardPlayer = false;
        finishing = false;
        lastHitSuccess = false;
        isDead = false;
        transform.parent = null;
        // Starts disabled. die and Discover do nothing while it is off, and in this class only
        // MoveForwardIn turns it back on.
        col.enabled = false;
        pup.Listen("ClearFlappyGame", ClearFlappy);
    }

    public void Begin(int destinationSlot, int finalSlot, int destinationSlot2, int destinationSlot1) {
        this.destinationSlot = destinationSlot;
        this.destinationSlot2 = destinationSlot2;
        this.destinationSlot1 = destinationSlot1;
        isGood = destinationSlot == 0;
        this.finalSlot = finalSlot;

        float destY = 0;
        // Every slot height is measured from 450 above the main character at the moment Begin
        // runs. For a main character at y 100, slot 0 lands at 550, slot 1 at 250 and slot 2 at
        // 850. Any other slot value leaves destY at 0.
        moveYStart = (MainChar.instance.transform.position.y + 450);

        if(destinationSlot == 0) {
            destY = moveYStart;
        }else if(destinationSlot == 1) {
            destY = moveYStart - 300;
        }else if(destinationSlot == 2) {
            destY = moveYStart + 300;
        }

        // The first stop is 500 to the right of the spawn point, or 580 for the good card, at the
        // same depth.
        moveTo = new Vector3(transform.position.x + 500 + (destinationSlot == 0 ? 80 : 0), destY, transform.position.z);
        // Scale starts at zero so that the first tween grows the card from nothing.
        transform.localScale = new Vector3();


        // Bad cards start 13 WaitToDo delay units later but wait 13 fewer before getSmashed2 (27
        // instead of 40). Both kinds therefore reach getSmashed2 40 units plus the 0.4 second move
        // after Begin.
        int timeDelay = destinationSlot > 0 ? 13 : 0;

        contained.GetComponent<tk2dSprite>().SetSprite(isGood ? "ui_card_ingame_verso" : "en_sp_carrier_bomb_onlyTheBomb");

        container.localScale = new Vector3(0, 0, 0);
        glow.localScale = new Vector3(0, 0, 0);
        pup.WaitToDo(() => {
            pup.Tween("scaleCard", transform.DOScale(1.5f, 0.4f).SetEase(Ease.OutBack));
            pup.Tween("scaleCard4", contained.DOScale(0.4f, 0.4f).SetDelay(0.6f));
            // The bomb shrinks to 0.75 and shows its container at 0.4 seconds. The good card waits
            // until 0.8 seconds and also pulses its glow up and back down.
            if (!isGood) {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                pup.Tween("rotateCard0", transform.DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360).SetDelay(0).SetEase(Ease.OutQuad));
                pup.Tween("newPos", transform.DOMove(moveTo, 0.4f).SetEase(Ease.OutQuad).OnComplete(() => {
                    pup.WaitToDo(getSmashed2, 40 - timeDelay, "smashMe");
                }));
                pup.Tween("scaleContainer", container.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(0.4f));
                pup.Tween("scaleCard2", transform.DOScale(0.75f, 0.2f).SetDelay(0.4f).SetEase(Ease.OutQuad));
            } else {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                pup.Tween("rotateCard0", transform.DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360).SetDelay(0).SetEase(Ease.OutQuad));
                pup.Tween("newPos", transform.DOMove(moveTo, 0.4f).SetEase(Ease.OutQuad).OnComplete(() => {
                    pup.WaitToDo(getSmashed2, 40, "smashMe");
                }));
                pup.Tween("scaleContainer", container.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(0.8f));
                pup.Tween("scaleCard2", transform.DOScale(0.75f, 0.25f).SetDelay(0.8f).SetEase(Ease.OutQuad));

                pup.Tween("scaleGlow", glow.DOScale(1, 0.4f).SetDelay(0).SetEase(Ease.InQuad));
                pup.Tween("scaleGlow2", glow.DOScale(0, 0.4f).SetDelay(0.6f).SetEase(Ease.InQuad));
            }
        }, timeDelay);

        // Shifts the good card 5 along world z right away, before the delayed tweens start.
        if (isGood)
            transform.Translate(0, 0, 5, null);
    }

    void ContinueRotate() {
        // Adds a random whole turn of 50 to 149 degrees about the local axis, eased in over 0.6
        // seconds.
        pup.Tween("rotateCard0", transform.DORotate(new Vector3(0, 0, Random.Range(50, 150)), 0.6f, RotateMode.LocalAxisAdd).SetEase(Ease.InSine));
    }


    void getSmashed2() {
        // Ends the first stop. The collider is turned off, forward motion stops and the speed
        // build-up is reset to 0, so the later slide starts at vX -5 when hitTaken is 0. Then the
        // knock-back path is planned.
        col.enabled = false;
        movingTowardPlayer = false;
        increaseSpdBag = 0;
        KickBack(true);
        pup.CancelTween("ecrase");
    }

    void MoveForwardIn() {
        // restOfTime seconds are converted at 60 units per second. When the wait ends, the card
        // spins on, starts moving left, becomes hittable and starts listening for discoveries. The
        // wait is named so that die and cancelAllListener can cancel it.
        pup.WaitToDo(() => {
            ContinueRotate();
            movingTowardPlayer = true;
            col.enabled = true;
            pup.Listen("DiscoverCard", onDiscover);
            pup.Listen("DiscoverGoodCard", onDiscoverGoodCard);
        }, (int)(restOfTime * 60), "movingForward");
    }

    void onDiscoverGoodCard() {
        // A good card ignores this. A bomb card reveals its bomb after BeginShowBomb's 8 unit
        // delay.
        if (isGood) return;
        BeginShowBomb(true);
    }

    void onDiscover() {
        // Turning the collider off also makes any later die or Discover call on this card return
        // early.
        col.enabled = false;
    }

    public override void getSmashed() {
        die();
    }

    public override void die() {
        // Only a card whose collider is on reacts, so hits during the reveal and knock-back are
        // ignored. FinishFlappyGame is called first, and Discover still finds the collider on.
        if (col.enabled) {
            pup.CancelWaitToDo("movingForward");
            GameMaster.caller.Call("FinishFlappyGame");
            Discover();
            base.die();
        }
    }

    void KickBack(bool doRot = true) {
        FindNewY();
    }

    void finishKickBack() {
        transform.rotation = new Quaternion();
    }

    void FindNewYIn() {
    }

    void FindNewY() {
        float foundY, y2, y1;
        float randomY = y + Random.Range(275, 425);
        float randomY2 = y - Random.Range(175, 275);

        foundY = 0;

        // This local moveTo holds moveYStart from Begin, so every leg height is relative to where
        // the main character stood then. The field this.moveTo is set further down to the final
        // stop.
        float moveTo = moveYStart;
        y2 = 0;
        y1 = 0;
        // finalSlot 0, 1 and 2 map to +0, -350 and +350. destinationSlot2 maps 1 to +325 and 2 to
        // -325. destinationSlot1 maps 1 to +300 and 2 to -300. Any unlisted value leaves its
        // height at 0.
        if(finalSlot == 0) {
            foundY = moveTo;
        }else if(finalSlot == 1) {
            foundY = moveTo - 350;
        }else if(finalSlot == 2) {
            foundY = moveTo + 350;
        }

        if(destinationSlot2 == 0) {
            y2 = moveTo;
        }else if(destinationSlot2 == 1) {
            y2 = moveTo + 325;
        }else if(destinationSlot2 == 2) {
            y2 = moveTo - 325;
        }

        if(destinationSlot1 == 0) {
            y1 = moveTo;
        }else if(destinationSlot1 == 1) {
            y1 = moveTo + 300;
        }else if(destinationSlot1 == 2) {
            y1 = moveTo - 300;
        }

        this.moveTo = new Vector3(1250, foundY, transform.position.z);

        float hY = Mathf.Max(foundY, y) + 100;

        // Each leg starts where the previous one ends: time1 is 0 to 0.2 seconds and each duration
        // is 0.25 to 0.5. With time1 0.1 and durations 0.3, 0.4 and 0.5, time2 is 0.4, time3 is
        // 0.8 and the Y path ends at 1.3 seconds.
        float time1 = Random.Range(0f, 0.2f);
        float time1Dur = Random.Range(0.25f, 0.5f);
        float time2 = time1 + time1Dur + Random.Range(0f, 0f);
        float time2Dur = Random.Range(0.25f, 0.5f);
        float time3 = time2 + time2Dur + Random.Range(0f, 0f);
        float time3Dur = Random.Range(0.25f, 0.5f);

        // Fills the rest of a 2 second window. In the example above restOfTime is 0.7, which
        // becomes 42 units in MoveForwardIn; across all random draws it ranges from 0.3 to 1.25.
        restOfTime = 2 - time3 - time3Dur;

        // All seven tweens are registered under the one name newPos, which cancelAllListener
        // cancels. The X legs run 0.1 seconds behind the Y legs, and MoveForwardIn is chained to
        // the last X leg, so the restOfTime wait starts 0.2 seconds after the last Y leg ends.
        pup.Tween("newPos", 
          transform.DORotate(new Vector3(0, 0, UnityEngine.Random.value > 0.5f ? -360 : 360), time3 + time3Dur + 0.1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad)

          , transform.DOMoveX(UnityEngine.Random.Range(900, 1100), time1Dur+0.1f).SetDelay(time1).SetEase(Ease.InOutSine)
          , transform.DOMoveX(UnityEngine.Random.Range(600, 750), time2Dur).SetDelay(time2+0.1f).SetEase(Ease.InOutSine)
          , transform.DOMoveX(1250, time3Dur+0.1f).SetDelay(time3+0.1f).SetEase(Ease.InOutSine).OnComplete(MoveForwardIn)

          , transform.DOMoveY(y1, time1Dur).SetDelay(time1).SetEase(Ease.InOutSine)
          , transform.DOMoveY(y2, time2Dur).SetDelay(time2).SetEase(Ease.InOutSine)
          , transform.DOMoveY(foundY, time3Dur).SetDelay(time3).SetEase(Ease.InOutSine)


          );
    }

    void SpawnChest() {
        Puppet.instantiate("MainCharEffects/wizardChestBoucane", moveTo + new Vector3(-160, 0, -100));
    }

    public override void update() {
        base.update();

        if (!isDead) {
            // Drifts with the shared scroll speed, scaled to a 60 frames per second step and the
            // Timeline's time scale, until the card is dead.
            x += GameHelper.instance.generalSpeed * Time.smoothDeltaTime / 0.016666f * time.timeScale;
        }
        if (movingTowardPlayer) {
            // The speed grows on every 60 fps step. With hitTaken 0, vX starts at -5 and is about
            // -15 after 10 steps.
            vX = -increaseSpdBag - hitTaken * 0.5f - 5;
            increaseSpdBag += (1 + hitTaken * 0.3f) * Time.smoothDeltaTime / 0.016666f;
        } else {
            vX = 0;
        }


        // With totalHitToTake at 3 this applies at hitTaken 2. Focus triggers once per spawn,
        // tracked by slowed, when the main character is within 950 (with the vertical gap doubled)
        // and less than 100 ahead of the card in x.
        if (hitTaken == totalHitToTake - 1 && movingTowardPlayer) {
            Vector2 i = MainChar.instance.transform.position - transform.position;
            i.y *= 2;
            if (i.magnitude < 950 && i.x < 100 && !slowed && !finishing) {
                slowed = true;
                MainChar.instance.FocusOnBurrito(1f, 0.2f);
            }
        }
    }

    void ClearFlappy() {
    }

    public override void getExploded(bool byCotton = false, bool sustain = false, bool isBoulder = false) {
        die();
    }

    void cancelAllListener() {
        pup.CancelTween("newPos");
        pup.CancelTween("newShake");
        pup.CancelTween("gotoPosition");
        pup.CancelWaitToDo("SetShakeCont");
        pup.CancelWaitToDo("movingForward");
        pup.CancelWaitToDo("FindingNewYSoon");
        pup.CancelListen("ClearFlappyGame", ClearFlappy);
    }

    void OnPool() {
        // When lastHitSuccess is set, the chest is paid and FinishGenie is called at once.
        // Otherwise, unless finishing is set, FinishGenie is scheduled 60 units later on the main
        // character's Puppet, which is not destroyed along with this card below.
        if (lastHitSuccess) {
            MainChar.instance.receiveCashChest(this, GummyStats.flappyChestCash, Vector3.zero);
            GameMaster.caller.Call("FinishGenie");
        } else if (finishing == false) {
            MainChar.instance.GetComponent<Puppet>().WaitToDo(() => {
                GameMaster.caller.Call("FinishGenie");
            }, 60, "finishFlappy");
        }
        cancelAllListener();

        transform.rotation = new Quaternion();
        Destroy(gameObject);
    }

    internal void Discover() {
        // Calls that arrive after the collider is off do nothing.
        if (!col.enabled)
            return;

        GameMaster.caller.Call("DiscoverCard");
        if (isGood) {
            GameMaster.caller.Call("DiscoverGoodCard");
            GoodCard();
        } else {
            AudioController.Play("BB3_SFX_Wizard_Activate");
            BeginShowBomb(false);
        }
    }

    void GoodCard() {
        AudioController.Play("BB3_SFX_Wizard_Activate");
        // Parenting to the camera keeps the card fixed on screen while the camera moves.
        pup.CancelUpdate();
        transform.parent = GameHelper.instance.camera.transform;
        Puppet.instantiate("MainCharEffects/wizardChestBoucane", transform.position);
        Flip();
        MainChar.instance.ReceiveTimeAttack(new Vector3());
        MainChar.instance.SlowMoFade(0.1f, 17, 0.5f, 0.05f);
    }

    void Flip() {
        PinataCard n;
        n = Puppet.instantiate("ui/bonusTicket").GetComponent<PinataCard>();

        // Carries the card's screen spot from the game camera to the UI camera through viewport
        // coordinates. When the screen is reversed, x is mirrored, so a card at viewport x 0.3
        // lands at 0.7.
        Vector3 avg = GameHelper.instance.camera.cam.WorldToViewportPoint(transform.position);

        if (GameHelper.instance.reverseScreen)
            avg.x = 1 - avg.x;

        n.transform.position = UI.camera.ViewportToWorldPoint(avg);

        Vector3 po = UI.camera.transform.position;
        Vector3 po2 = po;
        // The prize is shown at the UI camera's position moved 200 along z.
        po2.z += 200;

        FPI.inst.loto.ShowPrizeModular(n, po2);
        n.BeginOverride();
        pup.Pool();
    }

    void BeginShowBomb(bool onDiscoverGood) {
        pup.WaitToDo(() => {
            Puppet.instantiate("MainCharEffects/wizardChestBoucane", transform.position);
            GameObject bom = Puppet.instantiate("MainCharEffects/BombCardLikeCashbag", transform.position);

            // A bomb discovered directly goes off with no delay. One revealed by a good card gets
            // 0.01 in slot 1 and 0.15 otherwise.
            if(!onDiscoverGood) {
                bom.GetComponent<BombLikeCashbag>().timeDelay = 0;
            } else {
                if(destinationSlot == 1) {
                    bom.GetComponent<BombLikeCashbag>().timeDelay = 0.01f;
                } else {
                    bom.GetComponent<BombLikeCashbag>().timeDelay = 0.15f;
                }
            }
            bom.GetComponent<BombLikeCashbag>().Go();

            pup.Pool();
        }, onDiscoverGood ? 8 : 0);
    }
}
