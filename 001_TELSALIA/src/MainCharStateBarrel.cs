/*
 * Runs the barrel bonus special state. On start the character sits in a barrel and rises faster
 * the lower it starts, and two barrels are spawned ahead; the second is golden and becomes the
 * last one. Each click launches the character along its facing, snapping toward the next barrel
 * when aimed close enough. The added horizontal speed is taken back over a slowing span while
 * extra gravity pulls it down. Touching a barrel re-enters the barrel state, and the golden one
 * fires a stronger final shot by itself. The state ends through QuitSpecial once a shot has
 * finished and the character falls, or when it hits the ground.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainCharStateBarrel : MainCharState
{
    /// <summary>
    /// True while the character sits in a barrel and can fire; it also blocks unforced boosts.
    /// </summary>
    public bool inBarrel;

    /// <summary>
    /// Spin per frame while in a barrel, copied from the touched barrel; after a shot it is
    /// replaced by a fixed -26 scaled by time.
    /// </summary>
    private float vR;

    /// <summary>
    /// Launch vector: the facing direction scaled to 45, or 55 for the last shot, with negative x
    /// clamped to zero.
    /// </summary>
    private Vector3 dir;

    private bool unlegitStart;

    private bool isLastShoot;

    /// <summary>
    /// Horizontal speed the current shot gives back during slowing; remaining tracks what is left,
    /// and OnFinish subtracts any positive remainder.
    /// </summary>
    private float totalSpeedToRemove;

    private float remainingSpeedToRemove;

    /// <summary>
    /// Frames of slowing after a shot: 26, or 70 once the golden barrel is reached.
    /// </summary>
    private int slowingSpan;

    private int timeBeforeSlowing;

    /// <summary>
    /// Counts barrels entered, starting at 1 for the first barrel.
    /// </summary>
    private static int nbSuccess;

    /// <summary>
    /// Targets in spawn order; index 0 is always the next barrel and is removed on each click.
    /// </summary>
    private List<BarrelBonus> barrels = new List<BarrelBonus>();

    private bool endThisShoot;

    private BarrelBonus myBarrel;

    private bool justShot;

    /// <summary>
    /// Each power is the launch's horizontal facing, from 0 to 1, or exactly 1 when the shot
    /// snapped to a barrel. They are not cleared between shots, so calcSpdToRemove adds them all
    /// up.
    /// </summary>
    private float firstShotPower;

    private float secondShotPower;

    private float lastShotPower;

    private static int numShot;

    /// <summary>
    /// Set on the first ground bounce so the forced vertical boost in BounceOnGround passes this
    /// state's filter.
    /// </summary>
    private bool lastExplosion;

    public override void OnStart()
    {
        MissionMaster2.Call("startSpecial");
        MissionMaster2.Call("inJelEBoom");
        AudioController.Play("BB3_SFX_Barrels_Activate");
        base.StopControlFor(10);
        this.slowingSpan = 26;
        this.timeBeforeSlowing = 22;
        this.totalSpeedToRemove = (this.remainingSpeedToRemove = 0f);
        this.firstShotPower = (this.secondShotPower = (this.lastShotPower = 0f));
        MainCharStateBarrel.numShot = 0;
        this.inBarrel = true;
        this.justShot = false;
        this.isLastShoot = false;
        this.lastExplosion = false;
        this.endThisShoot = false;
        MainCharStateBarrel.nbSuccess = 1;
        MainCharState.myChar.playAnim("barrel", true);
        MainCharState.myChar.inNormalState = false;
        MainCharState.myChar.stomping = false;
        base.OnStart();
        this.vR = 5f;
        // Height factor: y 0 adds 24, y 875 adds 12, and y 1750 or more adds nothing, so vY starts
        // between 5 + factor and 8 + factor.
        float num = Mathf.Clamp(1f - MainCharState.myChar.y / 1750f, 0f, 1f);
        num *= 24f;
        MainCharState.myChar.vY = UnityEngine.Random.Range(5f + num, 8f + num);
        // The chosen vY is reapplied one frame later, overriding any change made to it in between.
        float finalVY = MainCharState.myChar.vY;
        MainCharState.pup.WaitToDo(delegate
        {
            MainCharState.myChar.vY = finalVY;
        }, 1, null, UpdatePhase.Update, 0);
        this.SpawnBarrel(1);
        this.SpawnBarrel(2);
        GameHelper.instance.spawnParticles(MainCharState.myChar, "enemies/02_particles/BarrelPart", 0f, 0f, 0f, 12f, false, 0f);
        MainCharState.pup.WaitToDo(delegate
        {
            Puppet.instantiate("enemies/02_particles/BarrelPartGummy", MainCharState.myChar.transform.position, null).GetComponent<EnemyVictim>().Start2(false, true, false, false);
        }, 2, null, UpdatePhase.Update, 0);
        MainCharState.myChar.repositionCam(new Vector2(MainCharState.myChar.defaultCamPos.x, 300f), 0.5f, DG.Tweening.Ease.OutQuad, 1.70158f, false);
        // Recording the special event makes the barrel tutorial and star appear only on the first
        // barrel hit before corrupted cops are unlocked.
        if (!SaveObject.Get<Progress>().isCorruptedCopsUnlocked && !GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FirstBarrelHit))
        {
            GameMaster.playerStats.specialEvents.Add(SpecialEvent.FirstBarrelHit);
            MainCharState.pup.WaitToDo(delegate
            {
                UI.GetPage("pop_tutoBarrel", true).Show(false, false);
            }, 15, null, UpdatePhase.Update, 0);
            MainCharState.pup.WaitToDo(delegate
            {
                MainCharState.myChar.GetStar("FirstBarrelHit", 0);
            }, 20, null, UpdatePhase.Update, 0);
        }
    }

    private void SpawnBarrel(int number)
    {
        GameObject gameObject = Puppet.instantiate("enemies/BarrelForBonus", null);
        gameObject.transform.position = MainCharState.myChar.transform.position;
        BarrelBonus component = gameObject.GetComponent<BarrelBonus>();
        // For barrel 1 the random subtraction is multiplied by zero, so it moves at world speed
        // plus 38, give or take 2; barrel 2 starts near plus 76 less the random term.
        component.vX = GameHelper.instance.generalSpeed + (float)(38 * number - UnityEngine.Random.Range(10, 6) * (number - 1)) + UnityEngine.Random.Range(-2f, 2f);
        // Each later barrel is launched 2.25 higher and spins 0.75 faster, and the spin direction
        // is a coin flip.
        component.vY = MainCharState.myChar.vY + 2.25f * (float)number + UnityEngine.Random.Range(1f, 2f);
        component.vR = UnityEngine.Random.Range(6f, 7f) + (float)number * 0.75f;
        if (UnityEngine.Random.value > 0.5f)
        {
            component.vR *= -1f;
        }
        if (number == 2)
        {
            gameObject.GetComponent<tk2dSprite>().SetSprite("barrelGolden");
            // The last-barrel flag is set one frame after spawning rather than at once.
            MainCharState.pup.WaitToDo(delegate
            {
                component.lastBarrel = true;
            }, 1, "YepLastBarrel", UpdatePhase.Update, 0);
        }
        else
        {
            gameObject.GetComponent<tk2dSprite>().SetSprite("barrel");
        }
        this.barrels.Add(component);
    }

    public override void OnUpdate()
    {
        if (this.inBarrel)
        {
            // In a barrel vY grows by 0.8 a frame, and a negative vY is also damped by 2% each
            // frame.
            MainCharState.myChar.vY += 0.8f;
            if (MainCharState.myChar.vY < 0f)
            {
                MainCharState.myChar.vY *= 0.98f;
            }
        }
        else if (this.justShot)
        {
            // For a while after a shot vY is held at the launch's vertical part, so gravity cannot
            // bend the start of the flight.
            MainCharState.myChar.vY = this.dir.y;
        }
        if (!this.inBarrel)
        {
            // Out of a barrel the spin is already scaled by timeScale and is scaled again by the
            // Rotate call below.
            this.vR = -26f * MainCharState.myChar.time.timeScale;
        }
        MainCharState.myChar.transform.Rotate(0f, 0f, this.vR * MainCharState.myChar.time.timeScale);
        // The state quits only after endMode has run for a normal shot, the character is outside a
        // barrel and it has started to fall.
        if (MainCharState.myChar.vY <= 0f && !this.isLastShoot && !this.inBarrel && this.endThisShoot)
        {
            GameMaster.caller.Call("UnfreezeBarrelY");
            MainCharState.myChar.QuitSpecial();
        }
        base.OnUpdate();
    }

    public override void OnClick()
    {
        // Clicks are ignored outside a barrel and while waiting for the automatic golden shot.
        if (!this.inBarrel || this.isLastShoot)
        {
            return;
        }
        MainCharStateBarrel.numShot++;
        this.inBarrel = false;
        MainCharState.myChar.playAnim("barrelLaunch", false);
        this.dir = MainCharState.myChar.transform.up;
        if (MainCharStateBarrel.numShot == 1)
        {
            this.firstShotPower = this.dir.x;
        }
        else
        {
            this.secondShotPower = this.dir.x;
        }
        // The aim point is 50 units above the next barrel.
        Vector3 position = this.barrels[0].transform.position;
        position.y += 50f;
        Vector2 toBarrel = position - MainCharState.myChar.transform.position;
        Vector2 a = toBarrel.normalized;
        float d = 0.18f;
        // A dot product above 0.9, within about 26 degrees, snaps the shot onto the barrel and
        // counts it as full power; a wider miss sets priority 1.
        if (Vector2.Dot(this.dir, a) > 0.9f)
        {
            this.dir = a;
            if (MainCharStateBarrel.numShot == 1)
            {
                this.firstShotPower = 1f;
            }
            else
            {
                this.secondShotPower = 1f;
            }
        }
        else
        {
            this.priority = 1;
        }
        // Facing straight up gives (0, 45): a 45 upward speed and no horizontal gain, because
        // negative x is clamped to zero.
        this.dir *= 45f;
        if (this.dir.x < 0f)
        {
            this.dir.x = 0f;
        }
        // An invisible barrel moving at world speed becomes the camera's x target for (int)(60 *
        // 0.18) = 10 frames and is then destroyed.
        GameObject gameObject = Puppet.instantiate("enemies/BarrelForBonus", null);
        this.myBarrel = gameObject.GetComponent<BarrelBonus>();
        this.myBarrel.vR = this.vR;
        this.myBarrel.GetComponent<Renderer>().enabled = false;
        this.myBarrel.launched2 = true;
        this.myBarrel.transform.position = MainCharState.myChar.transform.position;
        this.myBarrel.vX = MainCharState.myChar.generalSpeed;
        this.myBarrel.vY = 0f;
        this.myBarrel.transform.rotation = MainCharState.myChar.transform.rotation;
        MainCharState.myChar.midExplosion(MainCharState.myChar.transform.rotation.eulerAngles.z);
        MainCharState.myChar.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(this.dir.y, this.dir.x) * 57.29578f, Vector3.forward);
        MissionMaster2.Call("barrelShoot");
        Cameraman.inst.followX = this.myBarrel.transform;
        MainCharState.pup.WaitToDo(delegate
        {
            this.startCameraFollow();
        }, (int)(60f * d), "cameramanFollow", UpdatePhase.Update, 0);
        this.barrels.RemoveAt(0);
        this.totalSpeedToRemove = (this.remainingSpeedToRemove = this.calcSpdToRemove());
        MainCharState.myChar.vY = this.dir.y;
        this.justShot = true;
        AudioController.Play("BB3_SFX_Barrels_Shoot");
        if (MainCharState.myChar.isBison || MainCharState.myChar.isBeast)
        {
            if (MainCharState.myChar.vY < MainCharState.myChar.fallStompPoint)
            {
                MainCharState.myChar.fallStomping = true;
            }
        }
        MainCharState.myChar.Kickback(-300f, 0.04f, d, 0.18f, DG.Tweening.Ease.OutCubic, DG.Tweening.Ease.InOutQuad);
        MainCharState.myChar.generalSpeed += this.dir.x;
        GameHelper.instance.spawnParticles(MainCharState.myChar, "enemies/02_particles/BarrelSinglePart", 0f, 0f, -(this.dir.x * 0.5f), 0f, true, 0f);
        // Slowing starts 22 frames after launch, and the vY lock ends at 22 + 13 = 35 frames,
        // halfway into a normal slowing span.
        MainCharState.pup.WaitToDo(this.stopShoot, this.timeBeforeSlowing, "endMode", UpdatePhase.Update, 0);
        MainCharState.pup.WaitToDo(delegate
        {
            this.justShot = false;
        }, this.timeBeforeSlowing + (int)((float)this.slowingSpan * 0.5f), "justShot", UpdatePhase.Update, 0);
        GameMaster.caller.Call("LaunchFromBarrel");
    }

    private void startCameraFollow()
    {
        Cameraman.inst.followX = null;
        this.myBarrel.GetDestroyed();
    }

    public void lastShoot()
    {
        MissionMaster2.Call("jelEBoomSuccess");
        AudioController.Play("BB3_SFX_Barrels_Shoot_Reward");
        MainCharState.myChar.midExplosion(MainCharState.myChar.transform.rotation.eulerAngles.z);
        MainCharState.myChar.UnFocusOnBurrito(1f, 0.1f, 0f);
        MainCharState.myChar.playAnim("barrelLaunch", false);
        MainCharState.myChar.stomping = false;
        this.inBarrel = false;
        float d = 0.18f;
        // The final shot uses 55 instead of 45, makes the character immune until endMode, and
        // gives full power without any aim check.
        this.dir = MainCharState.myChar.transform.up;
        this.dir *= 55f;
        if (this.dir.x < 0f)
        {
            this.dir.x = 0f;
        }
        GameObject gameObject = Puppet.instantiate("enemies/BarrelForBonus", null);
        this.myBarrel = gameObject.GetComponent<BarrelBonus>();
        this.myBarrel.vR = this.vR;
        this.myBarrel.GetComponent<Renderer>().enabled = false;
        this.myBarrel.launched2 = true;
        MainCharState.myChar.bigExplosion(MainCharState.myChar.transform.rotation.eulerAngles.z);
        this.myBarrel.transform.position = MainCharState.myChar.transform.position;
        this.myBarrel.vX = MainCharState.myChar.generalSpeed;
        this.myBarrel.vY = 0f;
        this.priority = 1;
        Cameraman.inst.followX = this.myBarrel.transform;
        MainCharState.pup.WaitToDo(delegate
        {
            this.startCameraFollow();
        }, (int)(60f * d), "cameramanFollow", UpdatePhase.Update, 0);
        MainCharState.myChar.Kickback(-300f, 0.04f, d, 0.18f, DG.Tweening.Ease.OutCubic, DG.Tweening.Ease.InOutQuad);
        this.lastShotPower = 1f;
        this.totalSpeedToRemove = (this.remainingSpeedToRemove = this.calcSpdToRemove());
        MainCharState.myChar.vY = this.dir.y;
        MainCharState.myChar.generalSpeed += this.dir.x;
        GameHelper.instance.spawnParticles(MainCharState.myChar, "enemies/02_particles/BarrelSingleGoldenPart", 0f, 0f, -(this.dir.x * 0.33f), -8f, true, 0f);
        MainCharState.pup.WaitToDo(this.stopShoot, this.timeBeforeSlowing, "endMode", UpdatePhase.Update, 0);
        MainCharState.myChar.immune = true;
        MainCharState.myChar.activateBoucaneAfterBurn();
        if (SaveObject.Get<Progress>().timeAttackOpen)
        {
            MainCharState.myChar.ReceiveTimeAttack(default(Vector3));
        }
    }

    private float calcSpdToRemove()
    {
        // The three powers, each weighted by half of barrelHorizontal, go to the shared speed
        // bonus helper. Launch speed above that bonus, never below zero, is what the slowing
        // removes again.
        float num = MainCharState.myChar.calcSpeedBonusBasedOnStrugglSpd(GummyStats.barrelHorizontal * 0.5f * this.firstShotPower + GummyStats.barrelHorizontal * 0.5f * this.secondShotPower + GummyStats.barrelHorizontal * 0.5f * this.lastShotPower, GameHelper.targetHelpSpdBoost, MainCharState.myChar.generalSpeed, 0.66f);
        return Mathf.Max(this.dir.x - num, 0f);
    }

    private void stopShoot()
    {
        this.justShot = false;
        // Slowing, extra gravity and endMode are all timed to slowingSpan - 1 frames, so they
        // finish together.
        MainCharState.pup.SetLimitedUpdate(this.stopShootUpdate, "updateStop", this.slowingSpan - 1, UpdatePhase.Update, 0);
        MainCharState.pup.SetUpdate(this.increaseGravity, "increasedGravity", UpdatePhase.Update, 0);
        MainCharState.pup.WaitToDo(this.endMode, this.slowingSpan - 1, "endMode", UpdatePhase.Update, 0);
    }

    private void increaseGravity()
    {
        // Gravity grows with launch height: dir.y of 45 gives 0.86 * 1.45, about 1.25 a frame, at
        // timeScale 1.
        MainCharState.myChar.vY -= 0.86f * (1f + this.dir.y * 0.01f) * MainCharState.myChar.time.timeScale * MainCharState.myChar.time.timeScale;
    }

    private void stopShootUpdate()
    {
        // Each step removes one slowingSpan-th of the total; a total of 26 over 25 steps at
        // timeScale 1 leaves 1 for OnFinish to subtract.
        float num = this.totalSpeedToRemove / (float)this.slowingSpan * MainCharState.myChar.time.timeScale;
        MainCharState.myChar.generalSpeed -= num;
        this.remainingSpeedToRemove -= num;
    }

    private void endMode()
    {
        // Immunity lasts 5 frames past the end of slowing, and endThisShoot lets OnUpdate quit
        // once the character falls.
        MainCharState.pup.WaitToDo(delegate
        {
            MainCharState.myChar.immune = false;
        }, 5, null, UpdatePhase.Update, 0);
        MainCharState.myChar.stomping = false;
        this.endThisShoot = true;
    }

    public override void OnFinish()
    {
        // The golden shot is scheduled under "justShot", which is cancelled below, so a state
        // ending while waiting fires lastShoot itself first.
        if (this.isLastShoot && this.inBarrel)
        {
            this.lastShoot();
        }
        MissionMaster2.Call("outJelEBoom");
        MissionMaster2.Call("specialFinished");
        MainCharState.myChar.repositionCam(MainCharState.myChar.defaultCamPos, 0.5f, DG.Tweening.Ease.OutQuad, 1.70158f, false);
        MainCharState.pup.CancelUpdate("updateStop");
        MainCharState.pup.CancelWaitToDo("increasedGravity");
        MainCharState.pup.CancelUpdate("increasedGravity");
        MainCharState.pup.CancelWaitToDo("justShot");
        MainCharState.pup.CancelWaitToDo("endMode");
        MainCharState.myChar.transform.rotation = default(Quaternion);
        GameMaster.caller.Call("UnBarrel");
        // Leftover speed is removed in one step, so a shot cut short still gives back its full
        // extra speed.
        MainCharState.myChar.generalSpeed -= Mathf.Max(this.remainingSpeedToRemove, 0f);
        base.OnFinish();
    }

    public override void OnLandOnGummy(BasicEnemy enem)
    {
    }

    public override void BounceOnGround()
    {
        // Hitting ground inside a barrel triggers an explosion, a forced horizontal push and a 50%
        // stronger vertical speed. Outside a barrel vertical speed is halved, with an explosion
        // only for the last shot.
        if (this.inBarrel)
        {
            MainCharState.myChar.midExplosion();
            this.receiveHorizontalBoost(GummyStats.barrelHorizontal * 0.33f, 0.5f, true);
            MainCharState.myChar.vY *= 1.5f;
        }
        else
        {
            if (this.isLastShoot)
            {
                MainCharState.myChar.midExplosion();
            }
            MainCharState.myChar.vY *= 0.5f;
        }
        this.lastExplosion = true;
        if (this.isLastShoot)
        {
            // The last shot bounces with the full barrel boost and a minimum of 34 to 36. Other
            // bounces use a third of the boost and a minimum of 27 to 29, because Random.Range on
            // ints excludes its upper bound.
            this.receiveVerticalBoost(GummyStats.barrelVertical, (float)UnityEngine.Random.Range(34, 37), true, true, 0f);
            MainCharState.myChar.ZoomTo(0.7f, 0.55f, 1.2f, DG.Tweening.Ease.OutQuad, -1f);
            MainCharState.pup.WaitToDo(delegate
            {
                MainCharState.myChar.immune = false;
            }, 5, null, UpdatePhase.Update, 0);
            MainCharState.myChar.immune = true;
        }
        else
        {
            this.receiveVerticalBoost(GummyStats.barrelVertical * 0.33f, (float)UnityEngine.Random.Range(27, 30), false, true, 0f);
        }
        GameMaster.caller.Call("UnfreezeBarrelY");
        MainCharState.myChar.QuitSpecial();
    }

    public override void receiveVerticalBoost(float boost, float minBounce = 18f, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0f)
    {
        // Inside a barrel only a forced boost after the ground bounce passes; outside every
        // vertical boost goes to the base logic.
        if ((forceBoost && this.lastExplosion) || !this.inBarrel)
        {
            base.receiveVerticalBoost(boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
        }
    }

    public override void receiveHorizontalBoost(float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
    {
        // Horizontal boosts pass when forced or when the character is outside a barrel.
        if (forceBoost || !this.inBarrel)
        {
            base.receiveHorizontalBoost(horizontalBoost, strugglHelpPercent, forceBoost);
        }
    }

    internal void TouchBarrel(BarrelBonus barrel)
    {
        // A barrel touched while already inside one is ignored.
        if (this.inBarrel)
        {
            return;
        }
        this.priority = 6;
        MissionMaster2.Call("touchBarrel");
        MainCharState.pup.CancelUpdate("updateStop");
        MainCharState.pup.CancelWaitToDo("endMode");
        MainCharState.pup.CancelWaitToDo("increasedGravity");
        MainCharState.pup.CancelUpdate("increasedGravity");
        // The slowing is stopped and the speed still owed is dropped, so the new barrel's motion
        // takes over without extra loss.
        this.totalSpeedToRemove = (this.remainingSpeedToRemove = 0f);
        // The character takes the barrel's height, speed, rotation, spin and vertical speed, so it
        // continues the barrel's motion.
        MainCharState.myChar.y = barrel.y;
        MainCharState.myChar.generalSpeed = barrel.vX;
        MainCharState.myChar.transform.rotation = barrel.transform.rotation;
        this.vR = barrel.vR;
        MainCharState.myChar.vY = barrel.vY;
        this.inBarrel = true;
        this.endThisShoot = false;
        MainCharState.myChar.stomping = false;
        MainCharStateBarrel.nbSuccess++;
        MainCharState.myChar.playAnim("barrel", false);
        barrel.GetComponent<Renderer>().enabled = false;
        barrel.GetComponent<FakeCollider>().enabled = false;
        this.myBarrel = barrel;
        GameMaster.caller.Call("UnfreezeBarrelY");
        AudioController.Play("BB3_SFX_Barrels_Landing");
        if (barrel.lastBarrel)
        {
            MainCharState.myChar.playAnim("barrelGold", true);
            // The golden barrel fixes the aim at -74 degrees with no spin or vertical speed, uses
            // the longer 70-frame slowing, and fires by itself 17 frames later.
            this.slowingSpan = 70;
            this.isLastShoot = true;
            MainCharState.myChar.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -74f));
            this.vR = 0f;
            MainCharState.myChar.vY = 0f;
            MainCharState.myChar.FocusOnBurrito(1f, 0.2f);
            MainCharState.pup.WaitToDo(delegate
            {
                this.lastShoot();
            }, 17, "justShot", UpdatePhase.Update, 0);
        }
    }

    public override void OnLand()
    {
        this.BounceOnGround();
    }

    public override void OnDoor()
    {
        // The door boosts go through the character's own receive methods, with the horizontal push
        // forced, rather than through this state's filters.
        MainCharState.myChar.midExplosion();
        MainCharState.myChar.activateBoucaneAfterBurn();
        MainCharState.myChar.receiveVerticalBoost(GummyStats.barrelVertical * 0.22f, (float)UnityEngine.Random.Range(22, 25), false, true, 0f);
        MainCharState.myChar.receiveHorizontalBoost(GummyStats.barrelHorizontal * 0.33f, 0.5f, true);
        base.OnDoor();
    }
}
