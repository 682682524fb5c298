/*
 * Clips a sprite's height to the mission's progress fraction, whole once accomplished; update
 * fetches the sprite itself if called before Awake.
 */
using UnityEngine;
using DG.Tweening;

public class MissionProgressPercentSprite : MissionDisplayPart2
{
	tk2dClippedSprite spr;
	
	void Awake()
	{
		spr = GetComponent<tk2dClippedSprite>();
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(spr == null)
			Awake();
		
		if(mission2.state == Mission2State.accomplished)
			spr.clipTopRight = new Vector2(1, 1);
		else 
			spr.clipTopRight = new Vector2(1, mission2.progressPercent);
	}
}
