/*
 * When touched, adds the UnlockCakeCarver event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockCakeCarverLevelEvent : LevelEventItem {
	
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockCakeCarver);
		GameMaster.caller.Call("UnlockCakeCarver");
		
		base.Touched();
	}
}
