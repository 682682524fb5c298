/*
 * When touched, adds the UnlockTimeAttack event and makes the matching named call, then the base
 * records the id.
 */
using UnityEngine;

public class UnlockTimeAttackLevelEvent : LevelEventItem {
	
	
	
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.UnlockTimeAttack);
		GameMaster.caller.Call("UnlockTimeAttack");
		base.Touched();
	}
	
	
}
