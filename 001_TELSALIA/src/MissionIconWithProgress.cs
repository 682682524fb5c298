/*
 * Fills the icon by clipping its top right to the mission's progress, e.g. 0.4 shows 40% of the
 * height, over a first-child background set to the "_bg" picture.
 */
using UnityEngine;

public class MissionIconWithProgress : MissionDisplayPart2
{
	tk2dClippedSprite icon;
	tk2dSprite bg;
	
	void Awake(){
		icon = GetComponent<tk2dClippedSprite>();
		bg = transform.GetChild(0).GetComponent<tk2dSprite>();
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(icon==null || mission2 == null)return;
		icon.clipTopRight = new Vector2(1, mission2.progressPercent);
		icon.SetSprite(mission2.picture);
		bg.SetSprite(mission2.picture + "_bg");
	}
}
