/*
 * Base class for the character's states, all sharing static fields: the control flag, the
 * character, its Puppet scheduler and the last state built. Building a state is how the state
 * changes. The constructor finishes the previous state and applies control lockouts after the
 * infinite-stomp and flappy states. It tells missions when a special state begins, records itself
 * as lastState and calls OnStart. myChar and pup must therefore be set before any state is
 * constructed. Subclasses override the hooks; the defaults forward to the character.
 */
using UnityEngine;

public class MainCharState
{
    /// <summary>
    /// Cleared by StopControlFor and set back by its scheduled callback; OnClickInside drops clicks
    /// while it is false.
    /// </summary>
    public static bool canControl;

    public static MainChar myChar;

    public static Puppet pup;

    public static MainCharState lastState;

    /// <summary>
    /// Stays -1 unless a subclass sets it; the barrel state uses 1 and 6.
    /// </summary>
    public int priority = -1;

    /// <summary>
    /// OnStart is called from this base constructor, so a subclass's field initializers have run by
    /// then but its own constructor body runs only after OnStart.
    /// </summary>
    public MainCharState()
    {
        if (MainCharState.lastState != null)
        {
            MainCharState.lastState.OnFinish();
        }
        if (MainCharState.lastState is MainCharStateInfiniteStomp)
        {
            this.StopControlFor(35);
        }
        if (MainCharState.lastState is MainCharStateFlappy)
        {
            this.StopControlFor(22);
        }
        // Every state except Normal and Firework counts as special: missions hear "inSpecialBegin"
        // now and "inSpecial" one frame later.
        if (!(this is MainCharStateNormal) && !(this is MainCharStateFirework))
        {
            MissionMaster2.Call("inSpecialBegin");
            MainCharState.pup.WaitToDo(delegate
            {
                MissionMaster2.Call("inSpecial");
            }, 1, "delayedInSpecialForMission", UpdatePhase.Update, 0);
        }
        MainCharState.lastState = this;
        this.OnStart();
    }

    public virtual bool IsAnimOk(string anim)
    {
        return true;
    }

    public virtual void OnUpdate()
    {
        MainCharState.myChar.forcesUpdate();
    }

    public virtual void OnLand()
    {
        MainCharState.myChar.OnLand();
    }

    private void OnClickInside()
    {
        if (MainCharState.canControl)
        {
            this.OnClick();
        }
    }

    public virtual void OnClick()
    {
        MainCharState.myChar.TryToStompOnInput();
    }

    public virtual void OnLandOnGummy(BasicEnemy enem)
    {
        // A stomp hits the enemy when the character is stomping, or when it is fall-stomping and
        // either in its normal state or landing on a ground enemy; that path returns before any
        // attack bookkeeping.
        if (MainCharState.myChar.stomping || (MainCharState.myChar.fallStomping && (MainCharState.myChar.inNormalState || enem.isGroundEnemy)))
        {
            MainCharState.myChar.hurted = false;
            MainCharState.myChar.StompOnEnemy(enem);
            MainCharState.myChar.stopVerticalFor(-1);
            return;
        }
        // A fall faster than -5 briefly stops vertical motion and puts stomping on cooldown before
        // the bounce animation.
        if (MainCharState.myChar.vY < -5f)
        {
            MainCharState.myChar.stopVerticalFor(3);
            MainCharState.myChar.StompCooldown(2);
        }
        MainCharState.myChar.switchedAttack = false;
        // A new attack is picked after being hurt or when none is set, so the impact animation
        // name, such as "att2Impact", always uses a chosen attack.
        if (MainCharState.myChar.hurted)
        {
            MainCharState.myChar.transform.rotation = Quaternion.Euler(Vector3.zero);
            MainCharState.myChar.currentAttack = MainCharState.myChar.GetNewAtt();
            MainCharState.myChar.hurted = false;
        }
        if (MainCharState.myChar.currentAttack == 0)
        {
            MainCharState.myChar.currentAttack = MainCharState.myChar.GetNewAtt();
        }
        if (!MainCharState.myChar.inDoorMode && MainCharState.myChar.inNormalState && !MainCharState.myChar.isDead)
        {
            MainCharState.myChar.playAnim("att" + MainCharState.myChar.currentAttack + "Impact", false);
        }
    }

    public virtual void OnStart()
    {
        // Rotation is zeroed one frame later rather than now, so a rotation left from the outgoing
        // state is replaced after this frame.
        MainCharState.pup.WaitToDo(delegate
        {
            MainCharState.myChar.transform.rotation = Quaternion.Euler(Vector3.zero);
        }, 1, "setRotationZeroOnNewMainCharState", UpdatePhase.Update, 0);
        MainCharState.myChar.stomping = false;
        MainCharState.myChar.col.radius = MainCharState.myChar.originalRadius;
        MainCharState.myChar.attackedSomeone = false;
        MainCharState.myChar.groundHeightMod = 0f;
        MainCharState.myChar.myColl.offset = Vector2.zero;
        MainCharState.pup.SetUpdate(this.OnUpdate, "currentUpdate", UpdatePhase.Update, 0);
        MainCharState.pup.CancelWaitToDo("prevVY");
        MainCharState.pup.CancelWaitToDo("showPineRockets");
        // Clicks go through OnClickInside so the canControl check applies to every state's
        // OnClick; only Pollo and Beast also get a release handler.
        MainCharState.pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.MOUSE, this.OnClickInside, "click", 30, 15);
        if (MainCharState.myChar.isPollo || MainCharState.myChar.isBeast)
        {
            MainCharState.pup.RegisterControl(InputPhase.ButtonUp, ControllerButton.MOUSE, new System.Action(MainCharState.myChar.Unclick), "unclick", 30, 15);
        }
        if (MainCharState.myChar.shadow)
        {
            MainCharState.myChar.shadow.updateScale(MainCharState.myChar.shadowScale);
        }
    }

    public virtual void OnFinish()
    {
        GameMaster.caller.Call("FinishMainState", new object[0]);
    }

    public virtual void OnCollideWithEnemy(BasicEnemy enem, string colIdentity, bool victimProxy = false)
    {
        MainCharState.myChar.AttackEnemy(enem, colIdentity, victimProxy);
    }

    public virtual void BounceOnGround()
    {
        MainCharState.myChar.BounceOnGround();
    }

    /// <summary>
    /// A character rising slower than 2 gets a rebound from calcFinalRebound. A faster one is
    /// lifted to at least minBounce plus 12 per bounce level, and a small boost is cut to a third.
    /// </summary>
    public virtual void receiveVerticalBoost(float boost, float minBounce = 18f, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0f)
    {
        if (isBigBoost)
        {
            this.StopControlFor(10);
        }
        if (MainCharState.myChar.vY < 2f)
        {
            MainCharState.myChar.vY = MainCharState.myChar.calcFinalRebound(minBounce, bounceAbsorb);
        }
        else
        {
            MainCharState.myChar.vY = Mathf.Max(MainCharState.myChar.vY, minBounce + MainCharState.myChar.bounceLvlNorm * 12f);
            if (!isBigBoost)
            {
                boost *= 0.33f;
            }
        }
        // The boost is added with a random factor of 0.9 to 1.1; a small boost of 30 on a rising
        // character adds about 8.9 to 10.9.
        MainCharState.myChar.vY += boost * UnityEngine.Random.Range(0.9f, 1.1f);
        MainCharState.myChar.EndBounce();
    }

    public virtual void receiveHorizontalBoost(float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
    {
        // For a negative boost, the helper result only adds to speed at one hundredth of its size
        // when positive, while a negative result is added in full.
        if (horizontalBoost < 0f)
        {
            float num = 0f;
            num = MainCharState.myChar.calcSpeedBonusBasedOnStrugglSpd(horizontalBoost + MainCharState.myChar.speedAdd, GameHelper.targetHelpSpdBoost, MainCharState.myChar.generalSpeed, 0.5f);
            if (num > 0f)
            {
                num *= 0.01f;
            }
            MainCharState.myChar.generalSpeed += num;
            return;
        }
        float num2 = 0f;
        num2 = MainCharState.myChar.calcSpeedBonusBasedOnStrugglSpd(horizontalBoost, GameHelper.targetHelpSpdBoost, MainCharState.myChar.generalSpeed, strugglHelpPercent);
        num2 = horizontalBoost;
        MainCharState.myChar.generalSpeed += num2;
    }

    public virtual void LandStomp()
    {
    }

    public void StopControlFor(int frames)
    {
        // Control comes back through a callback scheduled under "cannotControl" after the given
        // frame count.
        MainCharState.canControl = false;
        MainCharState.pup.WaitToDo(delegate
        {
            MainCharState.canControl = true;
        }, frames, "cannotControl", UpdatePhase.Update, 0);
    }

    public virtual void Success()
    {
    }

    internal float GetZoomFromHeight(float heightForCam)
    {
        // Height is clamped at zero and mapped linearly: 0 gives zoom 1 and 1500 gives 0.875.
        // There is no upper clamp, so 12000 gives 0.
        float num = Mathf.Max(heightForCam, 0f) / 3000f;
        return 1f - num * 0.25f;
    }

    public virtual void OnDoor()
    {
    }
}
