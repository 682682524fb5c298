/*
 * Implements a mission with a clock that its own start trigger begins. Start clears any failure,
 * refills the countdown and activates the mission. If the trigger is "time", the goal becomes the
 * time limit and progress accumulates elapsed seconds. Otherwise the countdown falls each update,
 * and the mission fails when it reaches zero. Elapsed time is measured with DateTime.Now between
 * updates.
 */
using System;
public class TimedMission2 : Mission2
{
    private DateTime lastTime;
    public float timeLimit, currentTime;
    private bool goalIsReachTime = false;

    public TimedMission2(string id, string trigger, string startTrigger, float timeLimitInSeconds, float goal = 1, int level = 1, string group = "", int tier = 1) : base(id, trigger, goal, level, group, tier)
    {
        hasCustomActivate = true;
        type = "timed";
        timeLimit = timeLimitInSeconds;

        SetCustomTriggerBase(startTrigger, Start);
        goalIsReachTime = trigger == "time";
        if (goalIsReachTime)
        {
            this.goal = timeLimitInSeconds;
            AddUpdate(UpdateTimeReach);
        }
        else
        {
            AddUpdate(UpdateTime);
        }
    }
    
    private void UpdateTimeReach(Mission2 obj)
    {
        // On the first update, `lastTime` still holds its default value, so the huge gap is
        // discarded by the 2-second rule below.
        float passed = (float)(DateTime.Now - lastTime).TotalSeconds;
        lastTime = DateTime.Now;
        // For example, updates 0.5s apart add 0.5 each, while a 5s stall adds nothing.
        if (passed > 2) return;
        progress = progress + passed;
        currentTime = currentTime - passed;
    }

    private void Start(Mission2 obj)
    {
        UnfailMission(this);
        currentTime = timeLimit;
        Activate();
    }

    private void UpdateTime(Mission2 miss)
    {
        if (!active) return;
        float passed = (float)(DateTime.Now - lastTime).TotalSeconds;        
        // Inside a game, elapsed time is scaled, so with a scale of 0.5 one real second removes
        // 0.5.
        if (GameMaster.ingame) passed = passed * GameHelper.timeTimeScale;
        lastTime = DateTime.Now;
        if (passed > 2) return;
        currentTime = currentTime - passed;
        caller.Call("UpdateProgress");
        if (currentTime <= 0)
        {
            FailMission(this);
        }
    }

    public override void Reset()
    {
        // Refills the countdown before the base reset runs.
        currentTime = timeLimit;
        base.Reset();
    }
}
