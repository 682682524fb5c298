/*
 * Spawns the character's notification popups and holiday reward effects, picks the cake carving
 * radius for the current character variant, and pauses the game when focus is lost while alive. It
 * also handles the stomp that explodes a door. That stomp either pushes the character up and
 * forward and revives it, or centres it and delays its death. It then clears pending input
 * prompts, triggers the explosion, and carves nearby cake sections. isDead is cleared only for the
 * carving call and restored right after. isNowSupposedToBeInRift polls every frame until the
 * character has left every door, rift and cotton state, then ends the rift once.
 */
using GAF;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public partial class MainChar : BasicSimpleEntity
{
    internal void SpawnNotificationRift()
    {
        GameObject gameObject = Puppet.instantiate("ui/notificationRift", base.transform.position, null);
        NotificationStar component = gameObject.GetComponent<NotificationStar>();
        component.TranslateToInterfaceCam();
        // The follow-up mission notification is queued 20 frames later only while both saved
        // counters are at or under these limits; otherwise only the rift star appears.
        if ((int)SaveObject.Get<Progress>().rift <= 30 && SaveObject.Get<MissionSave>().numMissionsAllowed <= 102)
        {
            this.pup.WaitToDo(delegate
            {
                this.SpawnNotificationNewMissions();
            }, 20, null, UpdatePhase.Update, 0);
        }
    }

    public void SpawnNotificationNewMissions()
    {
        GameObject gameObject = Puppet.instantiate("ui/notificationStarRift", base.transform.position, null);
        NotificationStar component = gameObject.GetComponent<NotificationStar>();
        // A delay of 50 is set before the move to the interface camera, so the star appears after
        // that delay.
        component.delay = 50;
        component.TranslateToInterfaceCam();
    }

    internal void SpawnNyanHolidayRewardLikeCashbag(Vector3 vector3)
    {
        // The pop tart counter rises whichever effect is shown; the "easter" occasion picks its
        // own prefab and every other occasion string falls back to the holiday one.
        SaveObject.Get<Progress>().popTarts++;
        if (Master.occasion == "easter")
        {
            GameObject gameObject = Puppet.instantiate("MainCharEffects/NyanEasterLikeCashbag", vector3, null);
        }
        else
        {
            GameObject gameObject2 = Puppet.instantiate("MainCharEffects/NyanHolidayLikeCashbag", vector3, null);
        }
    }

    internal NotificationStar GetStar(string p, int waitFor = 0)
    {
        // The star spawns one unit nearer the camera on z than the character.
        GameObject gameObject = Puppet.instantiate("ui/notificationStar", base.transform.position + new Vector3(0f, 0f, -1f), null);
        NotificationStar component = gameObject.GetComponent<NotificationStar>();
        // A waitFor of zero or less keeps the prefab's own delay; only positive values override
        // it.
        if (waitFor > 0)
        {
            component.delay = waitFor;
        }
        component.ListenToNaturesCall(p);
        component.TranslateToInterfaceCam();
        return component;
    }

    /// <summary>
    /// Checks run in order, so the first true flag wins; a character with none of the three gets
    /// 80. The door stomp carves with this radius plus 350.
    /// </summary>
    public float cakeCarveRadius
    {
        get
        {
            if (this.isPollo)
            {
                return 70f;
            }
            if (this.isPineapple)
            {
                return 60f;
            }
            if (this.isBeast)
            {
                return 75f;
            }
            return 80f;
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Only losing focus pauses; regaining focus does not unpause here, and a dead or already
        // paused game is left alone.
        if (!this.isDead && !GameMaster.paused)
        {
            if (!focus)
            {
                GameMaster.Pause();
            }
        }
    }

    internal void isNowSupposedToBeInRift()
    {
        // The check under "checkRift" cancels itself right after EndRift, so EndRift runs once
        // however many frames the conditions stay true.
        this.pup.SetUpdate(delegate
        {
            if (this.inNormalState && !this.inDoor2 && !this.inRift && !this.inCotton3 && !this.inCotton2)
            {
                this.EndRift();
                this.pup.CancelUpdate("checkRift");
            }
        }, "checkRift", UpdatePhase.Update, 0);
    }

    internal void CheckIfFinishedOnDoor()
    {
        if (this.isDead && Door.inst != null)
        {
            Vector3 position = base.transform.position;
            // Only x moves; the dead character is parked 100 units before the door and keeps its y
            // and z.
            position.x = Door.inst.transform.position.x - 100f;
            base.transform.position = position;
        }
    }

    internal void DoStompInDoorExplode()
    {
        if (this.inRift)
        {
            return;
        }
        if (!this.slammedInDoor)
        {
            // Up to 15 the rise gains 10, between 15 and 25 it is lifted to 25, and above 25 it is
            // untouched; for example 5 becomes 15 and 20 becomes 25.
            this.vY = Mathf.Max(Mathf.Min(15f, this.vY) + 10f, this.vY);
            // With stompInDoor below 7 the inner product is held at zero, so this
            // eases only when the level is at least 7. Example: level 11 gives 16, root of root 2.
            // At speed 5 the result is (2 - 1) * 0.4 = 0.4.
            float num = Mathf.Max(0f, (Mathf.Sqrt(Mathf.Sqrt((float)(Mathf.Max(0, (int)SaveObject.Get<Progress>().stompInDoor - 7) * 4))) - this.generalSpeed * 0.2f) * 0.4f);
            // Speeds up to 40 gain 10, speeds between 40 and 50 become 50, and faster speeds stay
            // as they are. Each stompInDoor level above 7 then adds 1.5, so level 11 adds 6.
            this.generalSpeed = Mathf.Max(Mathf.Min(40f, this.generalSpeed) + 10f, this.generalSpeed) + (float)Mathf.Max(0, (int)SaveObject.Get<Progress>().stompInDoor - 7) * 1.5f;
            this.EaseThroughCake2(num);
            if (this.isDead)
            {
                this.rekindle(true);
            }
        }
        else
        {
            this.centerBurrito(2f);
            if (this.isDead)
            {
                this.postPoneDeathForStompInDoor();
            }
        }
        CakePartManager.currentManager.touchChar = false;
        this.pup.CancelWaitToDo("CompileRun23");
        UI.GetPage("pop_youCanClick", true).Hide(false, false);
        this.cakeSplosionExplosion();
        // This is the destruction chance passed to the carving, with a floor of 0.025; stompInDoor
        // 2 plus a field chance of 3 gives 0.05.
        float num2 = Mathf.Max(0.025f, (this.stompInDoor + FieldStats.chanceOfBlockGettingDestroyed) * 0.01f);
        // isDead is saved and cleared so the section check runs as for a living character, then
        // the saved value is restored.
        bool flag = this.isDead;
        this.isDead = false;
        CakePartManager.currentManager.VerifyDistanceSections(base.transform.position, this.cakeCarveRadius + 350f, num2);
        this.isDead = flag;
    }

    private void postPoneDeathForStompInDoor()
    {
        // Inside a rift the round ends as "rift" after 50 frames, even when the character is not
        // dead.
        if (this.inRift)
        {
            this.pup.WaitToDo(delegate
            {
                this.endOfRound("rift");
            }, 50, "spacakestai", UpdatePhase.Update, 0);
        }
        if (!this.isDead)
        {
            return;
        }
        // A dead character's round ends as "doorEnd" 50 frames later, and the pending "CompileRun"
        // callback is dropped.
        this.pup.WaitToDo(delegate
        {
            this.endOfRound("doorEnd");
        }, 50, "spacakestai", UpdatePhase.Update, 0);
        this.pup.CancelWaitToDo("CompileRun");
    }
}
