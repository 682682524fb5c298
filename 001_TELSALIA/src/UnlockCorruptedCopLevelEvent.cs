/*
 * Touching runs only the base behaviour, which records the id in saved progress.
 */
using UnityEngine;

public class UnlockCorruptedCopLevelEvent : LevelEventItem {
	
	protected override void Touched ()
	{
        base.Touched();
    }
}
