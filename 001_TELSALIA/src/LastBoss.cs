/*
 * Runs a final boss that follows the main character's height each frame until the character
 * reaches or passes its x position, then stops the character, takes a hit and switches to a
 * floating after-update. With isStopwatch set, the movie clip, lifebar and costume setup are
 * skipped and the stop is handed to StoppedByStopWatch instead. Boss health is kept in the saved
 * Progress object as lastBossHealth, so damage carries over between attempts. The movie clip's
 * "askForStop" and "explodeForReal" events drive the centering and the final hand-back of the
 * character. OnInstantiate must run first, since it sets mc and registers both update slots.
 */
using UnityEngine;

public class LastBoss : Base
{
#region flight
	float floatDiff;
	float phase;
	
	public Transform charPosTransform;
	
	bool newRecording;
	int vY;
	public static LastBoss instance;
	
	public MovieClip mc;
#endregion

	/// <summary>
	/// Maximum health; saved health is divided by it for the lifebar fraction, e.g. 750 saved gives
	/// 0.75.
	/// </summary>
	public static float bossHealth = 1000f;
	GameObject burritoGO;
	GameObject pineappleGO;
	GameObject polloGO;
	GameObject beastGO;
	GameObject beastGO2;
	GameObject burritoGO2;
	GameObject pineappleGO2;
	GameObject polloGO2;
	
	AudioObject aud;
	public bool isStopwatch;
	
	void OnInstantiate(){
		if(!isStopwatch){
			mc = GetComponentInChildren<MovieClip>();
			
			mc.Listen("askForStop", OnAskForStop);
			mc.Listen("explodeForReal", SendMainChar);
			
			// Second set of form visuals, looked up by child name in the movie clip; StopMainChar
			// toggles it together with the first set.
			burritoGO2 = mc.transform.FindChild("11_39").gameObject;
			polloGO2 = mc.transform.FindChild("12_40").gameObject;
			pineappleGO2 = mc.transform.FindChild("13_41").gameObject;
			beastGO2 = mc.transform.FindChild("10_38").gameObject;
			
			beastGO = mc.transform.FindChild("17_45").gameObject;
			burritoGO = mc.transform.FindChild("18_46").gameObject;
			polloGO = mc.transform.FindChild("19_47").gameObject;
			pineappleGO = mc.transform.FindChild("20_48").gameObject;
			
			FPI.inst.ShowLastBossLifebar();
			
			// Clamps the saved value so it never starts above the maximum, while a lower value
			// from an earlier fight is kept.
			SaveObject.Get<Progress>().lastBossHealth = Mathf.Min(SaveObject.Get<Progress>().lastBossHealth, bossHealth);
			GameHelper.instance.UpdateLastBossHealth(SaveObject.Get<Progress>().lastBossHealth/bossHealth, true);
			UI.Get("bossName", true).GetComponent<I2.Loc.Localize>().SetTerm("op last boss title");
		}
		
		// Set in both modes, so the stopwatch variant also becomes the static instance.
		instance = this;
		
		// Two named slots: "update" follows and stops the character, "update2" waits to center it;
		// StopMainChar later replaces "update".
		pup.SetUpdate(update, "update");
		pup.SetUpdate(updateToCenter, "update2");
	}
	
	void OnAskForStop(){
		// When savedByChili2 is set, the character is moved to the burrito visual and the clip
		// stops, skipping the cooking sound and centering.
		if(MainChar.instance.savedByChili2){
			MainChar.instance.transform.position = burritoGO.transform.position;
			mc.Stop();
			return;
		}
		
		pup.WaitToDo(()=>{
			aud = AudioController.Play("BB3_SFX_Final_Boss_Cooking_loop");
		}, 20, "sizzle");
		
		MainChar.instance.centerBurrito3();
	}
	
	void updateToCenter(){
		// Waits until the boss is at most 2000 units ahead: with the character at 0, a boss at
		// 2500 keeps waiting, one at 1900 centers.
		if(x > MainChar.instance.x + 2000){
			return;
		}
		// Clears its own slot so centering happens only once.
		pup.SetUpdate(null, "update2");
		
		MainChar.instance.centerBurrito();
	}
	
	void update(){
		var p = transform.position;
		p.y = MainChar.instance.y;
		// In stopwatch mode, while the camera's lower limit is above -500, the boss does not go
		// below y -312.3384.
		if(isStopwatch && Cameraman.inst.lowerLimit>-500)p.y = Mathf.Max(p.y, -312.3384f);
		transform.position = p;
		
		if(x > MainChar.instance.x){
			return;
		}
		
		StopMainChar();
	}
	void StopMainChar(){
		if(!isStopwatch){
			// The burrito visuals show only when none of pollo, pineapple or beast is set; each
			// flag is mirrored in both visual sets.
			beastGO2.SetActive(MainChar.instance.isBeast);
			beastGO.SetActive(MainChar.instance.isBeast);
			
			burritoGO.SetActive(!MainChar.instance.isPollo && !MainChar.instance.isPineapple && !MainChar.instance.isBeast);
			polloGO.SetActive(MainChar.instance.isPollo);
			pineappleGO.SetActive(MainChar.instance.isPineapple);
			
			burritoGO2.SetActive(!MainChar.instance.isPollo && !MainChar.instance.isPineapple && !MainChar.instance.isBeast);
			polloGO2.SetActive(MainChar.instance.isPollo);
			pineappleGO2.SetActive(MainChar.instance.isPineapple);

			// Hit damage grows with the current speed; it is applied before StoppedByLastBoss so
			// the defeated flag passed there includes this hit.
			GetHurt(GameHelper.instance.generalSpeed);
		
			MainChar.instance.StoppedByLastBoss(this, SaveObject.Get<Progress>().lastBossHealth <= 0);
		
			// The character is hidden while the boss clip shows its form; SendMainChar shows it
			// again.
			MainChar.instance.GetComponent<Renderer>().enabled = false;
		}else{
			MainChar.instance.StoppedByStopWatch(this);
		}
		
		// Disabling the component and replacing "update" ends the tracking so the stop cannot fire
		// again.
		enabled = false;
		pup.SetUpdate(updateAfter, "update");
		
		GameHelper.instance.shaker.Shock(0.2f,new Vector2(100,0),20,0.1f);
		
		// Done after the stop calls so the character ends at charPosTransform with zero speed.
		MainChar.instance.transform.position = charPosTransform.position;
		MainChar.instance.generalSpeed = 0;
	}
	void updateAfter(){		
#region final flight
		// floatDiff swings between -40 and 40; with phase growing 0.08 per call, a full cycle
		// takes about 79 calls.
		floatDiff = Mathf.Sin(Mathf.Max(phase, 0))*40f;
		phase += .08f;
		var p = transform.position;
		transform.position = p;
		
#endregion
	}
	public void GetHurt(float p){
		AudioController.Play("BB3_SFX_Final_Boss_Impact");
		// Removes 50 plus p: with p 30 and 1000 saved, health drops to 920 and the bar shows 0.92.
		SaveObject.Get<Progress>().lastBossHealth -= 50 + p;
		
		GameHelper.instance.UpdateLastBossHealth(SaveObject.Get<Progress>().lastBossHealth/bossHealth, false);
	
		// At zero or below, the explosion path replaces the kickback animation.
		if(SaveObject.Get<Progress>().lastBossHealth<=0){
			GetKilled();
			return;
		}
	
		mc.clip.stop();
		mc.gotoAndPlay("kickback");
		mc.Play();
		
		GameHelper.instance.UpdateMyHealth(0, false);
	}
	
	void GetKilled(){
		AudioController.Play("BB3_SFX_Final_Explosion");
		
		// Cancels the character's pending "CompileRun" before the explode animation; the clip's
		// "explodeForReal" event then calls SendMainChar.
		MainChar.instance.GetComponent<Puppet>().CancelWaitToDo("CompileRun");
		mc.gotoAndPlay("explode");
		
		MainChar.instance.centerBurrito4();
	}
	
	void SendMainChar(){
		MainChar.instance.transform.position = burritoGO.transform.position;
		
		// Returns the character from the boss encounter: cleared flag, chili ended, boss health
		// page hidden after 10, renderer shown again.
		MainChar.instance.onLastBoss = false;
		
		MainChar.instance.EndChili();
		PuppetMaster.WaitToDo(()=>{UI.GetPage("bossHealth", true).Hide();}, 10);
		MainChar.instance.GetComponent<Renderer>().enabled = true;
		pup.SetUpdate(MainChar.instance.HurtUpdate, "displayUpdate");
		
		// The delayed OnHurt is scheduled on PuppetMaster rather than on pup, which has just been
		// pooled.
		pup.Pool();
		PuppetMaster.WaitToDo(()=>{
			MainChar.instance.OnHurt();
		}, 1);
	}
	
	internal void GetHurtByChili(){
		// Clears savedByChili2 after 10, so a later OnAskForStop takes the normal cooking path;
		// the big explosion starts at once.
		pup.WaitToDo(()=>{
			MainChar.instance.savedByChili2 = false;
		}, 10);
		
		MainChar.instance.bigExplosion();
	}
}
