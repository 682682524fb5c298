/*
 * When touched, adds the RatingFlowBeginning event and makes the matching named call, then the
 * base records the id.
 */
using UnityEngine;

public class RatingFlowBeginningLevelEvent : LevelEventItem {
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.RatingFlowBeginning);
		GameMaster.caller.Call("RatingFlowBeginning");
		base.Touched ();
	}
}
