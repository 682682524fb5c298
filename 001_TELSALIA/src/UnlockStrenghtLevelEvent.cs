/*
 * When touched, adds the UnlockStrength event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockStrenghtLevelEvent : LevelEventItem {
	
	
	
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockStrength);
		GameMaster.caller.Call("UnlockStrength");
		base.Touched();
	}
	
	
	
}
