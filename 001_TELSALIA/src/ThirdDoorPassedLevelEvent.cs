/*
 * When touched, adds the ThirdDoorPassed event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class ThirdDoorPassedLevelEvent : LevelEventItem {
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.ThirdDoorPassed);
		GameMaster.caller.Call("ThirdDoorPassed");
		base.Touched ();
	}
}
