/*
 * Shows a mission's tier and lets decrease count it down locally, hiding the renderer once it
 * reaches zero or below; update re-enables the renderer and resets the count to the tier.
 */
using UnityEngine;

public class MissionTier : MissionDisplayPart2
{
	tk2dTextMesh txt;
	int number;

	// Use this for initialization
	void Awake () {
	
		txt = GetComponent<tk2dTextMesh>();
	}

	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(txt == null)
			return;
		
		if(updateProgress && !isProgressDisplay)
			return;
		
		GetComponent<Renderer>().enabled = true;
		
		if(txt != null && mission2 != null)
		{
			txt.text = mission2.tier.ToString();
			number = mission2.tier;
		}
	}
	
	public void decrease()
	{
		number --;
		txt.text = number.ToString();
		
		if(number <= 0)
			GetComponent<Renderer>().enabled = false;
	}
}
