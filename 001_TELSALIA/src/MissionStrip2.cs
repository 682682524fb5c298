/*
 * Unity view for one mission slot, chosen by the serialized slot index. On enable it binds to
 * MissionPicker2's slot, listens there for progress and collection events and on Master.caller for
 * show and refresh events, and refreshes every child display part. Collecting is a chain of
 * delayed steps. OnCollect flies reward candies one by one, OnCandiesDistributed starts OnCollect2
 * to open tier cards, and missionFinished0 leads OnCollectFinish to turn the strip away and
 * broadcast missionFinished. Many steps queue the debrief page's CanContinue0 under
 * "canContinueShotgun", and later steps cancel that key.
 */
using UnityEngine;
using DG.Tweening;

public class MissionStrip2 : MonoBehaviour {

	[SerializeField]
	private int slot;

	private MissionSlot2 missionSlot;

	private MissionDisplayPart2[] allMyParts;
	private Vector3 startPos;
	private Transform highlight;
	private Tweener twe, twe1;

	Color startColor;
	Color startColorText;
	Renderer[] rends;
	CenterMe cen;

	GameObject content;

	/// <summary>
	/// ShowMissionStrips stays subscribed for the whole lifetime and is dropped only in OnDestroy.
	/// </summary>
	void Awake() {
		allMyParts = GetComponentsInChildren<MissionDisplayPart2>();

		highlight = transform.FindChild("content/Highlight");
		startPos = transform.localPosition;

		Master.caller.Listen("ShowMissionStrips", OnShow);


		var constParent = transform.parent;
		transform.parent = null;
		startColor = transform.FindChild("bg/bg1").GetComponentInChildren<tk2dSlicedSprite>().color;
		startColorText = transform.FindChild("content/description").GetComponentInChildren<tk2dTextMesh>().color;
		content = transform.FindChild("content").gameObject;
		transform.parent = constParent;

		rends = transform.FindChild("content/highlight").GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Acts only while active and when the slot's mission is accomplished or finished. CenterMe is
	/// switched off here and back on in OnCollect.
	/// </summary>
	void OnShowCompletedStage1() {
		if(!gameObject.activeInHierarchy) {
			
			return;
		}
		if(missionSlot.mission == null || (missionSlot.mission.state != Mission2State.accomplished && missionSlot.mission.state != Mission2State.finished)) {
			
			return;
		}
		cen = GetComponentInParent<CenterMe>();

		if(cen != null)
			cen.enabled = false;

		// The celebration is delayed by slot * 10, so slots 0, 1 and 2 start at 0, 10 and 20 in
		// turn.
		PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun"); PuppetMaster.WaitToDo(() => { PuppetMaster.WaitToDo(() => { try { GetComponentInParent<MissionPageForDebrief>().CanContinue0(); } catch { } }, 200, "canContinueShotgun"); 
			var i = rends.Length;
			while(i-- > 0) {
				rends[i].enabled = true;
			}
			AudioController.Play("BB3_SFX_Card_Flip_Celebration_03");
			
			transform.DOScale(1.1f, 0.02f).OnComplete(() => {
				transform.DOScale(1, 0.15f);
			});
			
			transform.FindChild("content/description").GetComponentInChildren<tk2dTextMesh>().color = new Color(0.368627459f, 0.368627459f, 0.286274523f, 1);
			transform.FindChild("content/highlight").GetComponent<ColorUnifier>().color = new Color(1, 1, 1, 0);
			transform.FindChild("content/highlight").GetComponent<ColorUnifier>().DOColor(Color.white, .15f).OnComplete(() => {
				transform.FindChild("content/highlight").GetComponent<ColorUnifier>().DOColor(new Color(1, 1, 1, 0), .3f).SetDelay(0.05f);
			});
			var c = startColor;
			c.a = 1;
			transform.FindChild("bg").GetComponent<ColorUnifier>().DOColor(c, .15f);
		}, slot * 10);
	}

	/// <summary>
	/// When no slot has a mission, the strip hides and waits for refreshMissions. Cancelling before
	/// listening keeps a single Resurrect subscription.
	/// </summary>
	void OnShow() {
		transform.rotation = new Quaternion();
		
		if(MissionPicker2.hasMission) {
			gameObject.SetActive(true);
		}
		
		else {
			Master.caller.CancelListen("refreshMissions", Resurrect);
			Master.caller.Listen("refreshMissions", Resurrect);
			gameObject.SetActive(false);
		}
		transform.parent.rotation = new Quaternion();
	}

	void OnCollect() {

		if(!gameObject.activeInHierarchy) {
			return;
		}
		PuppetMaster.WaitToDo(() => {
			PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
			if(cen != null)
				cen.enabled = true;
			

			Master.caller.Listen("refreshMissions", OnRefreshMissions);
			Master.caller.Listen("finishUpdateDustGauge", OnCandiesDistributed);
			
			Loto.isSuper = false;
			// numTokens is cast to int. Without a rewardCandies child, the candy step is skipped
			// and OnCandiesDistributed runs at once.
			var numCandies = (int)missionSlot.mission.GetCustomData("numTokens");
			if(transform.FindChild("content/rewardCandies") == null) {
				OnCandiesDistributed();
				GetComponentInParent<MissionPageForDebrief>().somethingMoved = true;
				return;
			} else 	GetComponentInParent<MissionPageForDebrief>().somethingMoved = true;

			// The count is decremented before each delay is computed, so three tokens give delays
			// 8, 4 and 0. Killing the previous tween lets every candy restart the card pop from
			// 1.5.
			while(numCandies-- > 0) PuppetMaster.WaitToDo(() => {
				PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
				GetComponentInChildren<MissionCandies>().decrease();
				var coin = Puppet.instantiate("MainCharEffects/currencyCandyDust");
				coin.GetComponent<CurrencyCandy>().target = UI.Get("candyIconInMissions", true).transform;
				coin.transform.position = transform.FindChild("content/rewardCandies/card").transform.position + new Vector3(0, 0, -100);
				coin.GetComponent<CurrencyCandy>().init2();
				
				
				
				if(twe1 != null)
					twe1.Kill(false);
				transform.FindChild("content/rewardCandies/card").transform.parent.localScale = new Vector3(1.5f, 1.5f, 1);
				twe1 = transform.FindChild("content/rewardCandies/card").transform.parent.DOScale(1, .15f);
				
				coin.GetComponent<CurrencyCandy>().act = () => {

					FPI.AddDustInMissionPage();
				};
			}, (numCandies) * 4);

		}, 15);
	}

	/// <summary>
	/// Fired by finishUpdateDustGauge. Unsubscribing makes it run once, and pending
	/// canContinueShotgun jobs are cancelled before OnCollect2.
	/// </summary>
	void OnCandiesDistributed() {

		PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
		Master.caller.CancelListen("finishUpdateDustGauge", OnCandiesDistributed);
		PuppetMaster.CancelWaitToDo("canContinueShotgun");
		PuppetMaster.WaitToDo(OnCollect2, 10);
	}

	/// <summary>
	/// Tier t opens t cards, indices t down to 1, each 5 apart: tier 3 gives cards 3, 2 and 1 at
	/// delays 15, 10 and 5. A tier above 4 sets Loto.isSuper, and UIControl.canControl stays off
	/// until the delay of 60 passes.
	/// </summary>
	void OnCollect2() {
		PuppetMaster.CancelWaitToDo("canContinueShotgun");

		Master.caller.Listen("missionFinished0", OnCollectFinish);
		var total = missionSlot.mission.tier;
		if(total > 4) {
			Loto.isSuper = true;
		}
		var i = (total + 1);

		
		PuppetMaster.WaitToDo(() => {
			UI.GetPage("ShadeForCards", true).Show(false, false);
		}, 20);
		
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(() => {
			
			UIControl.canControl = true;
		}, 60);
		
		while(i-- > 1) {
			// Copied so each delayed call keeps its own index instead of the shared loop variable.
			var ind = i;
			PuppetMaster.WaitToDo(() => {
				AudioController.Play("BB3_SFX_Card_Flips");
				FPI.inst.OpenCard(transform.FindChild("content/reward/card").position, ind, total);
				GetComponentInChildren<MissionTier>().decrease();
			}, (i)* 5);
		}
		
	}

	/// <summary>
	/// One-shot. The strip turns 90 degrees on X after 0.2 and then announces missionFinished.
	/// </summary>
	void OnCollectFinish() {
		Master.caller.CancelListen("missionFinished0", OnCollectFinish);
		transform.DORotate(new Vector3(90, 0, 0), .2f).OnComplete(OnCollectFinishFinish).SetDelay(.2f);
	}

	void OnCollectFinishFinish() {
		PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
		Master.caller.Call("missionFinished");
		UI.GetPage("ShadeForCards", true).Hide(false, false);
	}

	/// <summary>
	/// One-shot. It rebinds through OnEnable and turns back flat only if some slot still has a
	/// mission.
	/// </summary>
	void OnRefreshMissions() {
		PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
		Master.caller.CancelListen("refreshMissions", OnRefreshMissions);
		OnEnable();
		if(MissionPicker2.hasMission)
			transform.DORotate(new Vector3(), .2f);
	}

	/// <summary>
	/// Called by Unity and also directly from Resurrect and OnRefreshMissions, so each listener is
	/// cancelled before it is added again. The slot is fetched fresh because MissionPicker2.Reset
	/// replaces slot objects.
	/// </summary>
	void OnEnable() {
		transform.FindChild("bg").GetComponent<ColorUnifier>().color = startColor;
		transform.FindChild("content/description").GetComponentInChildren<tk2dTextMesh>().color = startColorText;


		Master.caller.CancelListen("ShowCompletedMissions", OnShowCompletedStage1);
		Master.caller.CancelListen("refreshMissions", Resurrect);
		missionSlot = MissionPicker2.GetSlot(slot);
		missionSlot.caller.CancelListen("UpdateProgress", UpdateInfo);
		missionSlot.caller.CancelListen("Collected", OnCollect);
		missionSlot.caller.Listen("UpdateProgress", UpdateInfo);
		missionSlot.caller.Listen("Collected", OnCollect);

		Master.caller.Listen("ShowCompletedMissions", OnShowCompletedStage1);
		

		// An empty slot hides its content and drops slot listeners via OnDisable, but keeps
		// waiting on refreshMissions.
		if(missionSlot.mission == null) {
			Master.caller.Listen("refreshMissions", Resurrect);
			content.SetActive(false);
			OnDisable();
			return;
		}
		content.SetActive(true);
		UpdateInfo();

		

		var i = rends.Length;
		while(i-- > 0) {
			rends[i].enabled = false;
		}
	}

	/// <summary>
	/// Runs only when the slot has a mission and the parent is active. If the page had missions,
	/// the strip first turns away and then rebinds. Otherwise it starts turned 90 degrees, and
	/// OnRefreshMissions turns it back.
	/// </summary>
	void Resurrect() {
		if(missionSlot.mission != null && transform.parent.gameObject.activeInHierarchy) {
			PuppetMaster.WaitToDo(GetComponentInParent<MissionPageForDebrief>().CanContinue0, 200, "canContinueShotgun");
			gameObject.SetActive(true);
			transform.parent.DORotate(new Vector3(0, 0, 0), .2f);
			
			Master.caller.CancelListen("refreshMissions", Resurrect);
			GetComponentInParent<MissionPageForDebrief>().somethingMoved = true;
			if(GetComponentInParent<MissionPageForDebrief>().hadMissions) {
				transform.DORotate(new Vector3(90, 0, 0), .2f).OnComplete(() => {
					OnEnable();
					OnRefreshMissions();
					FPI.inst.RegisterToCenter2(transform);
				});
			} else {
				transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
				OnEnable();
				OnRefreshMissions();
				FPI.inst.RegisterToCenter2(transform);
			}
		}
	}

	void OnDisable() {
		Master.caller.CancelListen("ShowCompletedMissions", OnShowCompletedStage1);
		missionSlot.caller.CancelListen("UpdateProgress", UpdateInfo);
		missionSlot.caller.CancelListen("Collected", OnCollect);
	}

	/// <summary>
	/// Errors from the display parts are swallowed, and a throw leaves the parts not yet reached
	/// un-updated.
	/// </summary>
	public void UpdateInfo() {
		try {  
		var i = allMyParts.Length;
		while(i-- > 0) {
			allMyParts[i].update(missionSlot.mission, false);
		} } catch { }
	}

	/// <summary>
	/// Slot listeners are dropped in OnDisable, so only Master.caller listeners are removed here.
	/// </summary>
	void OnDestroy() {
		Master.caller.CancelListen("ShowMissionStrips", OnShow);
		Master.caller.CancelListen("ShowCompletedMissions", OnShowCompletedStage1);
		Master.caller.CancelListen("refreshMissions", Resurrect);
	}
}
