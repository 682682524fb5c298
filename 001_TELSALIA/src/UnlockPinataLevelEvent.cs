/*
 * When touched, adds the UnlockPinata event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockPinataLevelEvent : LevelEventItem {
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockPinata);
		GameMaster.caller.Call("UnlockPinata");
		
		base.Touched();
	}
	
}
