/*
 * When touched, adds the pinata reward event and calls RewardPinata, then the base records the id.
 */
using UnityEngine;

public class GivePinataLevelEvent : LevelEventItem {
	
	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.RewardPinata);
		GameMaster.caller.Call("RewardPinata");
		
		base.Touched();
	}
	
	
	
}
