/*
 * Runs the pinata page. OnShow mutes BGM and shows superGos according to the static isSuper.
 * StartPinata hands that flag to Loto and clears it, so a super pinata counts only once. HitPinata
 * picks a hit label unlike the previous one and cancels the delayed pointer, and on a super
 * pinata's first hit it spawns SuperPack. myStop holds the pause coroutine so that StartPinata and
 * OnHide can cancel it before it resumes.
 */
using UnityEngine;
using System.Collections;

public class PinataPage : GAFForPage {
	int lastHit=0;
	UIPage page;
	public static bool isSuper=false;
	public GameObject[] superGos;
	IEnumerator myStop;
	bool hitYet;

	public GameObject pinataPointer;

	protected override void Awake(){
		base.Awake ();
		
		mc.Listen("eastereggTimer", delegate() { StopForAMoment(8);  });
		mc.Listen("pinataExplosion",OnPinataExplode);
		mc.Listen("darkHideFinish",OnHideFinished);
		page = GetComponent<UIPage>();
		pinataPointer.SetActive(false);

	}

	protected override void OnShow(bool instant){
		RealTimeClock.stopDoublemoneyDecrease = true;
		// Counts down from Length-1 to 0; an empty array runs no iterations.
		for(int i = superGos.Length;i-->0;){
			superGos[i].SetActive(isSuper);
		}
		AudioController.SetCategoryVolume ("BGM", 0);
		AudioController.Play ("BB3_SFX_Pinata_Celebration_Chime");
		base.OnShow(instant);
	}
	void StopForAMoment(float time){
		OnReactionFinished();
		// Keeping the enumerator lets StopCoroutine cancel this run; a later call overwrites it.
		myStop=StompCoroutine(time);
		StartCoroutine(myStop);
	}
	IEnumerator StompCoroutine(float time){
		mc.Stop();
		yield return new WaitForSeconds(time);
		mc.Play();
	}

	public void continueAfterAd(){
		SaveObject.Get<KongStats>().nP=0;
		RealTimeClock.stopDoublemoneyDecrease = true;
		mc.gotoAndPlay("askForHits");
		StartPinata();
		PuppetMaster.WaitToDo(delegate () {
			UI.GetPage("sc_pinata",true).Show(false,false);
		},20);
	}

	void StartPinata(){
		Loto.pinataShown=true;
		hitYet=false;
		Loto.isSuper=isSuper;
		isSuper=false;
		if(myStop!=null){
			StopCoroutine(myStop);		
		}
		// This key lets HitPinata cancel the pointer if the player hits first.
		PuppetMaster.WaitToDo(delegate() {
			pinataPointer.SetActive(true);
		}, 120, "showPointerForPinata");
	}


	public void PinataBusted(){
		AudioController.Play ("BB3_SFX_Pinata_Burst");
		mc.gotoAndPlay("explode");
	}

	void OnPinataExplode(){
		FPI.inst.loto.FinishPinata();
		Puppet.instantiate("ui/ConfettisForBigPinata").GetComponent<NormalParticleExplosion>().explode(mc.transform.position+new Vector3(974, -401, -200));
	}

	internal void HitPinata ()
	{
		int curHit=0;
		// The int form of Range excludes 4, giving 1 to 3, and it rerolls until the value differs
		// from lastHit. For example, lastHit 2 leaves only 1 or 3, while the initial 0 accepts any
		// roll.
		do{
		curHit=UnityEngine.Random.Range(1,4);
		}while(curHit==lastHit);
		mc.gotoAndPlay("hit0"+curHit);
		lastHit=curHit;
		// StartPinata clears hitYet, so this fires once per super pinata.
		if(Loto.isSuper&&!hitYet){
			hitYet=true;
			Puppet.instantiate("ui/SuperPack").GetComponent<NormalParticleExplosion>().explode(mc.transform.position+new Vector3(974, -401, -10));	
		}
		PuppetMaster.CancelWaitToDo("showPointerForPinata");
		pinataPointer.SetActive(false);
	}

	internal void FinishedPinata ()
	{
		page.Hide(false,false);
		mc.gotoAndPlay("darkHide");
	}

	protected override void OnHide(bool instant){
		base.OnHide(instant);
		// Stops a pending pause so that its resume step does not run after hide.
		if(myStop!=null){
			StopCoroutine(myStop);		
		}
	}

	public void ShowPinataDirect(){
		RealTimeClock.stopDoublemoneyDecrease = true;
		AudioController.Play ("BB3_SFX_Pinata_Celebration_Chime");
		Loto.pinataShown=true;
		UIControl.canControl=false;
		page.Show(false,false);
		StartPinata();
		mc.gotoAndPlay("showPinataDirect");
		mc.clip.OnUpdate(.3f);
		mc.OnStopFromEvent=null;
		PuppetMaster.WaitToDo(delegate () {
			UI.GetPage("sc_pinata",true).Show(false,false);
			UIControl.canControl=true;
		},100);
		PuppetMaster.WaitToDo(delegate() {
			pinataPointer.SetActive(true);
		}, 200, "showPointerForPinata");
	}

}
