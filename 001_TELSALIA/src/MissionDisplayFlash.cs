/*
 * Flashes a sprite that fades out over 0.25 seconds on progress updates and is hidden on full
 * updates; the mission type decides whether a change earns a flash.
 */
using UnityEngine;
using DG.Tweening;

public class MissionDisplayFlash : MissionDisplayPart2
{
	float lastUpdate;
	float lastProgress;
	
	tk2dSprite spr;
	DG.Tweening.Tweener twe;
	
	void Awake(){
		spr = GetComponent<tk2dSprite>();
		
		// Doubled on the "2x" platform.
		if(tk2dSystem.CurrentPlatform=="2x"){
			spr.scale = spr.scale * 2f;
		}
	}
	
	public override void update(Mission2 mission2, bool updateProgress)
	{
		if(spr==null)return;
		if(!updateProgress){
			gameObject.SetActive(false);
			return;
		}
			
		bool showFlash = mission2.progress > 0;
		if(showFlash && mission2.type == "aftermath") {
			// Aftermath flashes when progress rises, distance when it falls, onUpdate only after
			// more than 1 time unit since the last call, timed only on failure, curSpd never.
			showFlash = lastProgress < mission2.progress;
			lastProgress = mission2.progress;
		}
		
		else if (showFlash && mission2.type == "distance"){
			showFlash = lastProgress > mission2.progress;
			lastProgress = mission2.progress;
		}
		
		else if(showFlash && mission2.type == "onUpdate"){
			float time = SaveObject.Get<Times>().now;
			showFlash = time - lastUpdate > 1;
			lastUpdate = time;
		}
		
		else if(showFlash && mission2.type == "timed"){
			showFlash = mission2.failed;
		}
		
		else if(showFlash && mission2.type == "curSpd"){
			showFlash = false;
		}
		
		if( showFlash ){
			gameObject.SetActive(true);
			spr.color = new Color(1,1,1,1);
			// The running tween is killed so a new flash restarts from full opacity.
			if(twe!=null) twe.Kill();
			twe = spr.DOSpriteColor(new Color(1,1,1,0), 0.25f).OnComplete(CompleteFlash);
		}
	}
	
	void CompleteFlash(){
		gameObject.SetActive(false);
		twe = null;
	}
}
