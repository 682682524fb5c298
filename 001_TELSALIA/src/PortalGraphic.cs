/*
 * Sets up the portal from saved Progress. An open portal opens at once and, shortly after,
 * replaces the looping portal sound. If the bag was reached but the portal never opened, the
 * portal flies in from near MainChar; otherwise it plays closedSlow. Open and Close swap the
 * BeginBeginGame handler: while open, each update checks x and, once it drops below zero, goes to
 * the rift and destroys the object; while closed, the object is destroyed. OnDestroy removes the
 * listeners and destroys the mask, camera and portal object.
 */
using UnityEngine;
using DG.Tweening;

public class PortalGraphic : Base
{
	public MovieClip GAFPortal;
	public GameObject portalMask;
	public GameObject portalCam;
	Vector3 target;
	void Awake(){		
		if(SaveObject.Get<Progress>().portalOpen){
			pup.WaitToDo(delegate() {
				// Stopping the old loop first keeps a single loop handle in portalLoop.
				if(GameHelper.instance.portalLoop)
					GameHelper.instance.portalLoop.Stop();
				if(GameHelper.instance.reverseScreen){
					GameObject bag;
					bag=GameObject.Find("Bag");
					bag.transform.localPosition=new Vector3(-175,-548,275);
					// If either object is missing, calling GetComponent on null throws and the
					// catch ignores it, so the Bag move stays in place.
					try{
						bag=GameObject.Find("timeAttackChrono");
						bag.GetComponent<BoxCollider2D>().offset=new Vector2(-.89164f*1000,0);
					}catch{
						
					}

				}
				GameHelper.instance.portalLoop=AudioController.Play("BB3_SFX_Portal_Loop");
			},5,null,UpdatePhase.Late);
			Open();
		}
		else{
			if(SaveObject.Get<Progress>().reachedBag){
				if(!SaveObject.Get<Progress>().portalOpenedOnce){
					GameObject bag;
					bag=GameObject.Find("Bag");
					bag.GetComponent<Collider2D>().enabled=false;
					gameObject.SetActive(true);
					// Saved before the portal is moved off screen, so GetThrown can jump it back
					// here.
					target=GAFPortal.transform.position;
					pup.WaitToDo(GetThrown0,40,null,UpdatePhase.Late);
					pup.WaitToDo(GetThrown,60,null,UpdatePhase.Late);
					GAFPortal.transform.position=new Vector3(10000,10000,10000);
					GAFPortal.gotoAndStop("closedSlow");
					pup.WaitToDo(delegate() {
						GAFPortal.clip.stop();
					},1,null,UpdatePhase.Late);
				}
				else{
					GAFPortal.gotoAndPlay("closedSlow");
				}
				pup.WaitToDo(delegate() {
					if(GameHelper.instance.reverseScreen){
						GameObject bag;
						bag=GameObject.Find("Bag");
						bag.transform.localPosition=new Vector3(-175,-548,275);
						try{
							bag=GameObject.Find("timeAttackChrono");
							bag.GetComponent<BoxCollider2D>().offset=new Vector2(-.89164f*1000,0);
						}catch{

						}
						
					}
				},5,null,UpdatePhase.Late);
			}
			GameMaster.caller.Listen("BeginBeginGame",DestroyMe);
		}

		GameMaster.caller.Listen("openPortal",Open);
		GameMaster.caller.Listen("closePortal",Close);
		FPI.inst.OnCooldown=false;

	}
	void GetThrown0(){
		PuppetMaster.gameState=GameState.EnteringRift;
	}

	void GetThrown(){
		// Subtracting (1400, -947.5391, 200) starts the portal 1400 left of MainChar, 947.5391
		// above it and 200 lower in z.
		GAFPortal.transform.position=MainChar.instance.transform.position-new Vector3(700*2,-963.5391f+16,200);
		GAFPortal.transform.DOJump(target,400,1,.75f).OnComplete(GetThrownFinish).SetEase(Ease.Linear);
	}
	void GetThrownFinish(){
		gameObject.SetActive(true);
		GAFPortal.gotoAndPlay("closedFast");
		GameObject bag;
		bag=GameObject.Find("Bag");
		// Re-enables the collider that was disabled at the start of the first-time sequence.
		bag.GetComponent<Collider2D>().enabled=true;
	}

	void Open(){
		GameMaster.caller.CancelListen("BeginBeginGame",DestroyMe);
		GameMaster.caller.Listen("BeginBeginGame",OnBeginBeginGame);
		gameObject.SetActive(true);
		pup.CheckIfActive();
		// Only the first raise to 1 sets newRift.
		if(SaveObject.Get<Progress>().rift<1){
			SaveObject.Get<Progress>().rift=1;
			SaveObject.Get<Progress>().newRift=true;
		}
		GAFPortal.gotoAndPlay("opening");
		portalMask.SetActive(true);
		portalCam.SetActive(true);
	}
	void OnBeginBeginGame(){
		pup.SetUpdate(updateAgainstPortal,"portalUpdate");
	}
	void updateAgainstPortal(){
		if(x<0){
			ThroughPortal();
		}
	}
	void ThroughPortal(){
		// Clearing the update first keeps ThroughPortal from running again.
		pup.SetUpdate(null,"portalUpdate");
		Close();
		GameHelper.instance.GotoRift((int)SaveObject.Get<Progress>().rift);
		Destroy(gameObject);
	}

	public void Close(){
		GameMaster.caller.Listen("BeginBeginGame",DestroyMe);
		GameMaster.caller.CancelListen("BeginBeginGame",OnBeginBeginGame);
		GAFPortal.gotoAndPlay("closing");
		portalMask.SetActive(false);
		portalCam.SetActive(false);
	}
	void DestroyMe(){
		// Unity calls OnDestroy only on objects that were active, so activating first lets
		// OnDestroy remove the listeners.
		gameObject.SetActive(true);
		DestroyImmediate(gameObject);
	}
	void Destroy(){
		GameMaster.caller.CancelListen("BeginBeginGame",DestroyMe);
		GameMaster.caller.CancelListen("openPortal",Open);
		GameMaster.caller.CancelListen("closePortal",Close);
		GameMaster.caller.CancelListen("BeginBeginGame",OnBeginBeginGame);

	}

	void OnDestroy(){
		if(GameHelper.instance!=null && GameHelper.instance.portalLoop!=null){
			GameHelper.instance.portalLoop.Stop();
		}
		Destroy();
		Destroy(portalMask);
		Destroy(portalCam);
		if(GAFPortal){
			Destroy(GAFPortal.gameObject);
		}
		Destroy(gameObject);
	}
}
