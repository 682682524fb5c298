/*
 * Writes a mission's progress against its goal, e.g. "3 / 10", skipping progress updates unless
 * isProgressDisplay is set.
 */
using UnityEngine;

public class MissionProgress : MissionDisplayPart2
{
	tk2dTextMesh txt;

	// Use this for initialization
	void Awake () {
	
		txt = GetComponent<tk2dTextMesh>();
	}

	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(updateProgress && !isProgressDisplay)
			return;
		
		txt.text = mission2.data.progress + " / " + mission2.goal;
	}
}
