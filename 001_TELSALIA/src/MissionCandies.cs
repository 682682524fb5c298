/*
 * Shows the mission's "numTokens" count as text; decrease counts down locally and hides the
 * renderer at zero or below.
 */
using UnityEngine;

public class MissionCandies : MissionDisplayPart2
{
	private int number;
	
	tk2dTextMesh txt;

	void Awake(){
		txt = GetComponent<tk2dTextMesh>();
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		// Progress-only updates are ignored unless this part is a progress display.
		if(updateProgress && !isProgressDisplay) return;
		if(txt==null) return;
		
		GetComponent<Renderer>().enabled = true;
		txt.text = mission2.GetCustomData("numTokens").ToString();
		number = (int)mission2.GetCustomData("numTokens");
	}
	
	public void decrease(){
		number--;
		if(txt==null)return;
		txt.text = number.ToString();
		if(number<=0)GetComponent<Renderer>().enabled = false;
	}
}
