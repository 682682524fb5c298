/*
 * Implements a mission that needs its base goal plus every extra trigger/goal pair added with
 * SetGoal. Each pair gets three handlers: the bare trigger adds 1, trigger+"ISUFFIX" adds a float,
 * and trigger+"SSUFFIX" sets the value. Activate subscribes these handlers and Deactivate removes
 * them. Each per-trigger value is kept through the base class's string indexer. goalReached
 * demands every value at its goal, while amountLeft and progressPercent sum the base and extra
 * values together.
 */
using System;
using System.Collections.Generic;

public class MultipleGoalsMission2 : Mission2
{    
    /// <summary>
    /// These are parallel lists: index i in each list belongs to `triggers[i]`.
    /// </summary>
    private List<Action> incrementOnes    = new List<Action>();
    private List<Action<float>> increments = new List<Action<float>>();
    private List<Action<float>> sets = new List<Action<float>>();
    private List<string> triggers         = new List<string>();
    private List<float> goals             = new List<float>();

    public MultipleGoalsMission2(string id, string trigger, float goal = 1, int level = 1, string group = "", int tier = 1) : base(id, trigger, goal, level, group, tier)
    {
        type = "multipleGoals";
    } 

    public MultipleGoalsMission2 SetGoal(string trigger, float goal)
    {
        triggers.Add(trigger);
        goals.Add(goal);
        // Each delegate is created once and stored, so Deactivate can give CancelListen the very
        // instances that Activate registered.
        incrementOnes.Add(()=>
        {
            OnIncrementProgress(trigger, 1);
        });

        increments.Add(x=>
        {
            OnIncrementProgress(trigger, x);
        });

        sets.Add(x =>
        {
            OnSetProgress(trigger, x);
        });

        // Returns this so calls chain, for example `.SetGoal("a", 3).SetGoal("b", 5)`.
        return this;
    }

    public override void Activate()
    {
        base.Activate();        
        int iterator = increments.Count;        
        
        // Walks the indices from last to first, registering all three handlers for each pair.
        while(iterator-- > 0)
        {            
            MissionMaster2.caller.Listen(triggers[iterator], incrementOnes[iterator]);
            MissionMaster2.caller.Listen<float>(triggers[iterator]+"ISUFFIX", increments[iterator]);
            MissionMaster2.caller.Listen<float>(triggers[iterator]+"SSUFFIX", sets[iterator]);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        int iterator = increments.Count;        
        while(iterator-- > 0)
        {            
            MissionMaster2.caller.CancelListen(triggers[iterator], incrementOnes[iterator]);
            MissionMaster2.caller.CancelListen<float>(triggers[iterator]+"ISUFFIX", increments[iterator]);        
            MissionMaster2.caller.CancelListen<float>(triggers[iterator]+"SSUFFIX", sets[iterator]);
        }
    }
    
    private void OnSetProgress(string trigger, float set)
    {
        this[trigger] = set;        
        // Every change is followed by Verify.
        Verify();
    }

    private void OnIncrementProgress(string trigger, float inc)
    {
        this[trigger] += inc;
        Verify();
    }
    
    private bool allProgressesCheck(Mission2 miss)
    {
        // The base progress must also reach the base goal before the extra goals are checked.
        if(progress < goal) return false;
        int iterator = triggers.Count;
        while(iterator-- > 0)
        {            
            // Example: with goals a=3 and b=5 and values a=3 and b=4, the check stops at b and
            // returns false.
            if(this[triggers[iterator]] < goals[iterator]) return false;
        }
        return true;
    }

    public override void Reset()
    {        
        base.Reset();
        int iterator = triggers.Count;
        while(iterator-- > 0)
        {            
            // Zeroes each extra value after the base reset.
            this[triggers[iterator]] = 0;
        }        
    }

    protected override bool goalReached(Mission2 mission)
    {
        return allProgressesCheck(mission);
    }
   
    public override float amountLeft
    {
        get
        {
            // Example: base 1/1, a 1/3 and b 5/5 sum to 7 out of 9, leaving 2. Because values are
            // summed, any progress beyond one goal offsets a shortfall on another.
            float sumProgress = progress;
            float sumGoal = goal;
            int it = triggers.Count;
            while(it-- > 0)
            {
                sumProgress = sumProgress + this[triggers[it]];
                sumGoal = sumGoal + goals[it];
            }
            return sumGoal - sumProgress;
        }
    }
    /// <summary>
    /// Returns from 0 to 1
    /// </summary>
    public override float progressPercent
    {
        get
        {
            // Using the same example, this gives 7/9, about 0.78. Overshooting any goal can push
            // the result past 1.
            float sumProgress = progress;
            float sumGoal = goal;
            int it = triggers.Count;
            while(it-- > 0)
            {
                sumProgress = sumProgress + this[triggers[it]];
                sumGoal = sumGoal + goals[it];
            }
            return sumProgress / sumGoal;
        }
    }
}
