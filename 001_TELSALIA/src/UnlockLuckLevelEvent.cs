/*
 * When touched, adds the UnlockLuck event and makes the matching named call, then the base records
 * the id.
 */
using UnityEngine;

public class UnlockLuckLevelEvent : LevelEventItem {
	
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockLuck);
		GameMaster.caller.Call("UnlockLuck");
		base.Touched();
	}
	
	
	
}
