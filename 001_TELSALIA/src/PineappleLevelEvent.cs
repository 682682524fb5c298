/*
 * Two pickups. The pineapple one adds the Pineapple and CakeCarver events, grants the Pineapple
 * star, and after a WaitToDo of 25 sets the CakeCarver star's delay to 40. The Pollo one adds its
 * own event and star.
 */
using UnityEngine;

public class PineappleLevelEvent : LevelEventItem{
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.Pineapple);
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.CakeCarver);
		MainChar.instance.GetStar("Pineapple");
		GameMaster.allPlaysPuppet.WaitToDo(()=>
		{
			MainChar.instance.GetStar("CakeCarver").delay = 40;
		}, 25);
		base.Touched ();
	}
}

public class PolloLevelEvent : LevelEventItem
{
	protected override void Touched ()
	{
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.Pollo);
		MainChar.instance.GetStar("Pollo");

		base.Touched ();
	}
}
