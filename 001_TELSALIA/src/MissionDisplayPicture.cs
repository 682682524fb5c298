/*
 * Sets the sprite to the mission picture, with "_bg" appended when empty is set; only full updates
 * apply, and a missing sprite logs a warning.
 */
using UnityEngine;

public class MissionDisplayPicture : MissionDisplayPart2
{
	tk2dBaseSprite spr;
	
	public bool empty;
	
	void Awake(){
		spr = GetComponent<tk2dBaseSprite>();
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(updateProgress)return;
		
		if(spr==null){
			// Covers an update that arrives before Awake has run.
			Awake();
		}
		
		try{
			spr.SetSprite(mission2.picture + (empty ? "_bg" : string.Empty));
		}catch{
			Debug.LogWarning(mission2.picture + " sprite definition not found");
		}
	}
}
