/*
 * When touched, adds the UnlockLuchadorSwap event and makes the matching named call, then the base
 * records the item's id.
 */
using UnityEngine;

public class UnlockLuchadorSwapLevelEvent : LevelEventItem {
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockLuchadorSwap);
		GameMaster.caller.Call("UnlockLuchadorSwap");
		
		base.Touched();
	}
}
