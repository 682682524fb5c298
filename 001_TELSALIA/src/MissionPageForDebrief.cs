/*
 * Drives the mission part of a debrief screen: it walks the three mission slots, collects each
 * accomplished or finished mission one at a time, then refills the lineup and shows a continue
 * button. Collection waits on events: VerifyNextMission stops after each CollectMission call and
 * resumes only when "missionFinished" arrives while this object is active in the hierarchy.
 * Continue runs whatever continueAction last held, and a delayed CanContinue0 keyed
 * "canContinueShotgun" is a fallback that CanContinue cancels.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class MissionPageForDebrief : MonoBehaviour
{
	/// <summary>
	/// Index of the slot being checked; starts at -1 so the first increment checks slot 0.
	/// </summary>
	private int missionToVerify;
	private System.Action continueAction;
	public bool hadMissions;
	public bool somethingMoved;
	private static System.Action rm;
	
	void Awake()
	{
		Master.caller.Listen("missionFinished", OnMissionFinished);
	}
	
	void OnMissionFinished()
	{
		if(!gameObject.activeInHierarchy)
			return;
		
		VerifyNextMission();
	}
	
	public void VerifyIfMissionsCompleted()
	{
		continueAction = ContinueAfterReward;
		
		missionToVerify = -1;
		VerifyNextMission();
	}
	
	void ContinueAfterReward()
	{
		// Rearms the fallback so the continue button reappears after a delay of 200 even if
		// nothing else calls CanContinue.
		PuppetMaster.WaitToDo(CanContinue0, 200, "canContinueShotgun");
		
		Master.caller.Call("rewardReceived");
		Master.caller.Call("missionFinished0");
		
		UI.Get("missionContinue", true).gameObject.SetActive(false);
	}
	
	void VerifyNextMission()
	{
		// Slots 0 to 2 are checked; e.g. with slot 0 empty and slot 1 accomplished, it recurses
		// past 0, collects 1 and returns until the next "missionFinished" event.
		missionToVerify ++;
		if(missionToVerify >= 3)
		{
			AllMissionsVerified();
			return;
		}
		
		Mission2 mission = MissionPicker2.GetSlot(missionToVerify).mission;
		if(mission != null && (mission.data.state == Mission2State.accomplished || mission.data.state == Mission2State.finished))
			MissionPicker2.CollectMission(mission);
		else
			VerifyNextMission();
	}
	
	void AllMissionsVerified()
	{
		RefillMissions();
		
		// From here the button hides the page instead of continuing after a reward.
		continueAction = HideMe;
		
		if(somethingMoved)
		{
			somethingMoved = false;
			PuppetMaster.WaitToDo(() => {CanContinue();}, 60);
		}else
			PuppetMaster.WaitToDo(() => {CanContinue();}, 10);
	}
	
	void HideMe()
	{
		FPI.inst.HideMe(GetComponent<UIItem>());
		UI.Get("missionContinue", true).gameObject.SetActive(false);
	}
	
	public void CanContinue()
	{
		PuppetMaster.CancelWaitToDo("canContinueShotgun");
		
		UI.Get("missionContinue", true).gameObject.SetActive(true);
	}
	
	private void OnShow()
	{
		PuppetMaster.WaitToDo(CanContinue0, 200, "canContinueShotgun");
		UI.Get("missionContinue", true).gameObject.SetActive(false);
		
		if(SaveObject.Get<Progress>().lastStep < 5)
		{
			UI.Get<I2.Loc.Localize>("descriptionForNoMission", true).SetTerm("missions waiting on missions desc3");
			UI.Get<I2.Loc.Localize>("descriptionForNoMission2", true).SetTerm("missions waiting on missions desc3");
		}else if(!SaveObject.Get<Progress>().reachedBag)
		{
			UI.Get<I2.Loc.Localize>("descriptionForNoMission", true).SetTerm("missions waiting on missions desc2");
			UI.Get<I2.Loc.Localize>("descriptionForNoMission2", true).SetTerm("missions waiting on missions desc2");
		}else
		{
			UI.Get<I2.Loc.Localize>("descriptionForNoMission", true).SetTerm("missions waiting on missions desc");
			UI.Get<I2.Loc.Localize>("descriptionForNoMission2", true).SetTerm("missions waiting on missions desc");
		}
	}

	void RefillMissions()
	{
		PuppetMaster.WaitToDo(CanContinue0, 200, "canContinueShotgun");
		
		// Read before FillMissionLineup, so it reflects whether missions existed before the
		// refill.
		hadMissions = MissionPicker2.hasMission;

		MissionPicker2.FillMissionLineup();
		
		PuppetMaster.WaitToDo(() => {
			if(FPI.inst.willUpdateMissions)
				MissionPicker2.FillMissionLineup();
			
			Master.caller.Call("refreshMissions");
			
			if(!MissionPicker2.hasMission)
				HideAll();
		}, 25);
		
		// The queue update runs at delay 5 when missions exist after the refill, or 35 otherwise,
		// so it follows the delay-25 callback that may hide all strips.
		PuppetMaster.WaitToDo(() => {FPI.inst.UpdateMissionQueueShown(false, false);}, MissionPicker2.hasMission ? 5 : 35);
	}
	
	void HideAll()
	{
		PuppetMaster.WaitToDo(CanContinue0, 200, "canContinueShotgun");

		MissionStrip2[] strs = GetComponentsInChildren<MissionStrip2>();
		int i = strs.Length;
		while(i-- > 0)
		{
			MissionStrip2 str = strs[i];
			// Each strip flips 90 degrees about the x axis over 0.2 seconds and is deactivated
			// when the tween completes.
			str.transform.DORotate(Vector3.right * 90, 0.2f).OnComplete(() => {str.gameObject.SetActive(false);});
		}
	}
	
	void OnDestroy()
	{
		Master.caller.CancelListen("missionFinished", OnMissionFinished);
	}
	
	public void CanContinue0()
	{
		continueAction = () =>
		{
			HideMe();
			ContinueAfterReward();
		};
		
		CanContinue();
	}
	
	internal void Continue()
	{
		continueAction();
	}
}
