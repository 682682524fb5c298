/*
 * Drives all MissionDisplayPart2 parts under one mission slot. On enable it fetches the slot; with
 * no mission it hides itself and the description, otherwise it runs a full update, listens for the
 * slot's "UpdateProgress" to send progress updates, and shows the localized description.
 * "showMissionIcons" reactivates it, and OnDisable removes the listener.
 */
using UnityEngine;

public class MissionIcon : MonoBehaviour
{
	[SerializeField]
	private int slot;
	
	private MissionSlot2 missionSlot;
	MissionDisplayPart2[] allMyParts;
	
	Vector3 startPos;
	
	Transform description;
	
	void Awake(){
		allMyParts = GetComponentsInChildren<MissionDisplayPart2>();
		description = transform.FindChild("description");
		startPos = transform.localPosition;
		
		Master.caller.Listen("showMissionIcons", ShowMe);
		
		// Reparented under "missionBeginning", so the description's visibility no longer follows
		// this object and is set explicitly in OnEnable.
		description.parent = transform.parent.parent.FindChild("missionBeginning");
	}
	
	void ShowMe(){
		gameObject.SetActive(true);
	}

	void OnEnable(){
		missionSlot = MissionPicker2.GetSlot(slot);
		
		if(missionSlot.mission==null){
			gameObject.SetActive(false);
			description.gameObject.SetActive(false);
			return;
		}
		
		UpdateAllInfo();
		
		missionSlot.caller.Listen("UpdateProgress", UpdateProgress);
		description.gameObject.SetActive(true);
		description.GetComponent<I2.Loc.Localize>().SetTerm(missionSlot.mission.id);
	}
	
	void UpdateProgress(){
		if(allMyParts==null)return;
		int index = allMyParts.Length;
		while(index-->0){
			allMyParts[index].update(missionSlot.mission, true);
		}
	}
	
	void OnDisable(){
		// Relies on missionSlot set in OnEnable.
		missionSlot.caller.CancelListen("UpdateProgress", UpdateProgress);
	}
	
	public void UpdateAllInfo(){
		if(allMyParts==null)return;
		int index = allMyParts.Length;
		while(index-->0){
			allMyParts[index].update(missionSlot.mission, false);
		}
	}
}
