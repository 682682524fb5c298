/*
 * Shows one row of a ten-row leaderboard window. The static firstShown is the window's start
 * shared by all rows, and each row displays entry firstShown + diffIndex, hiding itself past the
 * end or when there are no entries. ShowWithFirstIndex clamps the start and broadcasts
 * "updateLeaderboard", which every row handles in OnUpdate.
 */
using UnityEngine;

public class LeaderboardEntry : FacebookEntryLink
{
	public static int firstShown;
	
	public int diffIndex;
	
	
	void Awake(){
		Master.caller.Listen("updateLeaderboard", OnUpdate);
	}
	
	void OnUpdate(){
		if(TELSALIA.FBManager.instance.facebookEntries==null){
			gameObject.SetActive(false);
			entry = null;
			return;
		}
		
		if(firstShown + diffIndex < TELSALIA.FBManager.instance.facebookEntries.Count){
			gameObject.SetActive(true);
			UpdateMe(TELSALIA.FBManager.instance.facebookEntries[firstShown + diffIndex]);
		}
		else{
			gameObject.SetActive(false);
			entry = null;
		}
	}
	
	public static void FirstShow(){
		if(TELSALIA.FBManager.instance.myEntry!=null){
			// Starts the window six places before the player's rank, e.g. rank 20 gives 14, then
			// clamps it.
			ShowWithFirstIndex(TELSALIA.FBManager.instance.myEntry.rank - 6);
		}
		else{
			ShowWithFirstIndex(0);
		}
	}
	public static void ShowWithFirstIndex(int index){
		firstShown = index;
		
		// Upper clamp comes first, lower second: with 7 entries 7 - 10 gives -3, which then
		// becomes 0.
		if(TELSALIA.FBManager.instance.facebookEntries!=null && firstShown > TELSALIA.FBManager.instance.facebookEntries.Count - 10){
			firstShown = TELSALIA.FBManager.instance.facebookEntries.Count - 10;
		}
		
		if(firstShown < 0){
			firstShown = 0;
		}
		
		Master.caller.Call("updateLeaderboard");
	}
	
	
	public void UpdateMe(FacebookEntry entry){
		// Inactive rows skip the refresh; OnUpdate activates a row before calling this.
		if(!gameObject.activeInHierarchy){
			return;
		}
		this.entry = entry;
		
		if(allShows==null){
			allShows = GetComponentsInChildren<ShowFacebook>();
		}
		
		int index = allShows.Length;
		while(index-->0){
			allShows[index].OnUpdate();
		}
	}
	
	ShowFacebook[] allShows;
	
	public static bool CanScrollDown(){
		if(TELSALIA.FBManager.instance.facebookEntries==null) return false;
		
		// The assignment sets the button's availability and returns the same value.
		return UI.GetButton("btDownLeaderboard", true).available = firstShown + 10 < TELSALIA.FBManager.instance.facebookEntries.Count;
	}
	
	public static bool CanScrollUp(){
		return UI.GetButton("btUpLeaderboard", true).available = firstShown > 0;
	}
}
