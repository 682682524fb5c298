/*
 * When touched, adds the UnlockCopControl event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockCopControlLevelEvent : LevelEventItem {
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockCopControl);
		GameMaster.caller.Call("UnlockCopControl");
		base.Touched();
	}
	
	
	
}
