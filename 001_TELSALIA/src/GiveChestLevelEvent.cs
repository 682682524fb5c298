/*
 * When touched, adds the reward-chest special event, then the base records the id.
 */
using UnityEngine;

public class GiveChestLevelEvent : LevelEventItem{

	protected override void Touched ()
	{
		
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.RewardChest);
		
		base.Touched();
	}
}
