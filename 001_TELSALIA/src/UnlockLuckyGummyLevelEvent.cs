/*
 * When touched, adds the UnlockLuckyGummy event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockLuckyGummyLevelEvent : LevelEventItem {
	
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockLuckyGummy);
		GameMaster.caller.Call("UnlockLuckyGummy");
		base.Touched();
	}
}
