/*
 * Flashes the amount a mission still needs as a number that fades out: each qualifying update
 * shows it, resets its colour and restarts a fade of alpha to zero over 0.35 seconds after a 1
 * second delay, then the object deactivates. Only values from 1 to 99 are shown.
 */
using UnityEngine;
using DG.Tweening;

public class MissionPopLeft : MissionDisplayPart2
{
	tk2dTextMesh text;
	Tweener twe;
	Color initialColor;
	float lastProgress;

	// Use this for initialization
	void Awake () {

		text = GetComponent<tk2dTextMesh>();
		initialColor = text.color;
	}

	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(text == null)
			return;
		
		if(!updateProgress)
		{
			gameObject.SetActive(false);
			return;
		}
		
		if(mission2.data.state == Mission2State.accomplished)
		{
			gameObject.SetActive(false);
			return;
		}
		
		bool pop = mission2.progress > 0;
		
		// Aftermath missions pop only when progress rose since the last update, e.g. 2 then 3 pops
		// but 3 then 3 does not.
		if(pop && mission2.type == "aftermath")
		{
			pop = lastProgress < mission2.progress;
			lastProgress = mission2.progress;
		}else if(mission2.type == "timed")
			pop = true;
		else if(mission2.type == "onUpdate")
			pop = mission2.progressPercent > 0.01f && mission2.active;

		if(pop)
		{
			int val = Mathf.CeilToInt(mission2.amountLeft);
			if(mission2.type == "timed")
				val = (int)((TimedMission2)mission2).currentTime;
			
			if(val < 100 && val > 0)
			{
				gameObject.SetActive(true);
				text.color = initialColor;
				text.text = val.ToString();
				
				if(twe != null)
					twe.Kill();
				
				twe = text.DOSpriteColor(new Color(initialColor.r, initialColor.g, initialColor.b, 0), .35f).SetDelay(1).OnComplete(CompleteFlash);
			}
		}
	}
	
	void CompleteFlash()
	{
		gameObject.SetActive(false);
		twe = null;
	}
}
