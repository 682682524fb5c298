/*
 * Sets the text through the mission id as a localization term, falling back to the lowercased id
 * when there is no Localize component or SetTerm fails; progress-only updates are ignored unless
 * isProgressDisplay.
 */
using UnityEngine;

public class MissionDescription : MissionDisplayPart2
{
	tk2dTextMesh txt;
	I2.Loc.Localize loco;
	
	void Awake(){
		txt = GetComponent<tk2dTextMesh>();
		loco = GetComponent<I2.Loc.Localize>();
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(updateProgress && !isProgressDisplay) return;
		if(txt==null || mission2 == null) return;
		
		if(loco){
			if(!loco.SetTerm(mission2.id)){
				txt.text = mission2.id.ToLower();
			}
		}
		else {
			txt.text = mission2.id.ToLower();
		}
	}
}
