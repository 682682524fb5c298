/*
 * Level data holder whose constructor calls the overridable setTimeline hook, empty here, so
 * subclasses can fill events and spawns during construction.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BB3.Analytics;

public class BasicLevel
{
    public List<LevelEvent> events;
    
    [NonSerialized]
    public SpawnInfoVO[] SpawnInfos;

    [NonSerialized]
    public int totalTime;

	public SpecialSpawner[] specialSpawns;

    public DoorAsset[][] doorAssets;

    public BasicLevel() { 
        setTimeline();
    }

    virtual protected void setTimeline() { 

    }

}
