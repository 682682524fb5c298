/*
 * Static registry of every Mission2 plus the saved lists that drive them. Missions are registered
 * with AddMission. StartWithLoadedLists then takes the saved active, finished and unlock lists,
 * resets each mission, applies lock and finish state, rebuilds activeMissions and reloads
 * MissionPicker2. PickMission chooses the next mission, while Unlock, Lock and CheckLocks move
 * missions between locked and available. Progress triggers go out as named events on one shared
 * Caller, created on first use.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MissionMaster2 {
	private static Caller _caller;

	public static Caller caller {
		get {
			if(_caller == null)
				_caller = new Caller();
			return _caller;
		}
	}

	public static bool loading;
	public static List<Mission2> allMissions = new List<Mission2>();
	/// <summary>
	/// Mirrors allMissions by id. A repeated id replaces the entry here while allMissions keeps
	/// both, so Get returns the later one.
	/// </summary>
	private static Dictionary<string, Mission2> allMissionsDictionary = new Dictionary<string, Mission2>();
	public static Action<Mission2Data> UpdateAchievementCallback;
	public static List<Mission2Data> activeMissions;
	public static List<Mission2Data> availableMissions;

	public static void AddMission(Mission2 toAdd) {
		allMissions.Add(toAdd);
		allMissionsDictionary[toAdd.id] = toAdd;
	}

	private static void FeedSavedAvailableMissions(List<Mission2Data> activeMissions, List<string> finishedIds = null, List<string> unlocks = null, bool missionsUnlocked = true) {
		if(!started)
			return;
		
	}

	/// <summary>
	/// Set by the first StartWithLoadedLists. There it decides Initialize versus CompleteReset, and
	/// it also gates BeginGameplaySession and SubmitAllAchievements.
	/// </summary>
	public static bool started;
	private static List<string> unlocks;
	private static List<string> finishedMissions;
	
	private static bool IsInFinishList(string missId) {
		if(finishedMissions == null)
			return false;
		var i = finishedMissions.Count;
		while(i-- > 0) {
			if(finishedMissions[i] == missId)
				return true;
		}
		return false;
	}

	/// <summary>
	/// An empty locks array passes because the loop never runs, while a null unlocks list fails
	/// every check.
	/// </summary>
	private static bool MissionUnlocked(string[] locks) {
		if(unlocks == null)
			return false;
		var i = locks.Length;
		while(i-- > 0) {
			if(!unlocks.Contains(locks[i]))
				return false;
		}
		return true;
	}

	private static List<Mission2> GetAvailableMissions() {
		return new List<Mission2>(caller.Echo<Mission2>("GetAvailableMissions"));
	}

	/// <summary>
	/// Returns before storing anything when no mission is registered. Steps run in order: reset
	/// each mission, apply locks and finished ids, push saved data through SetData, then rebuild
	/// activeMissions and the slot lineup.
	/// </summary>
	public static void StartWithLoadedLists(List<Mission2Data> activeMissions, List<string> finishedIds = null, List<string> unlocks = null, bool missionsUnlocked = false) {
		
		var i = allMissions.Count;
		if(i <= 0)
			return;
		
		MissionMaster2.activeMissions = activeMissions;
		finishedMissions = finishedIds;
		MissionMaster2.unlocks = unlocks;
		loading = true;
		
		i = allMissions.Count;
		while(i-- > 0) {
			var mis = allMissions[i];
			
			if(!started)
				mis.Initialize();
			else
				mis.CompleteReset();
			
			if(unlocks != null)
				CheckLocks(mis);
			
			if(IsInFinishList(mis.id))
				mis.state = Mission2State.finished;
		}
		
		started = true;
		
		i = activeMissions.Count;
		while(i-- > 0) {
			var md = activeMissions[i];
			Mission2 miss;
			if(allMissionsDictionary.TryGetValue(md.id, out miss)) {
				if(miss.state == Mission2State.finished)
					md.state = Mission2State.finished;
				
				
				miss.SetData(md);
				// Any other state gets -2, which matches neither case FillActiveMissions keeps (0
				// or above, or exactly -10).
				if(md.state != Mission2State.selected && md.state != Mission2State.accomplished && md.state != Mission2State.achievement)
					md.slotIndex = -2;
			}
		}
		loading = false;
		FillActiveMissions();
		MissionPicker2.Reload();
	}
	
	/// <summary>
	/// Clears the same list object the loader passed in and refills it from allMissions back to
	/// front. Data in slot 1 or at -10 returns; data at -2 or -100 does not.
	/// </summary>
	private static void FillActiveMissions() {
		activeMissions.Clear();
		
		var i = allMissions.Count;
		while(i-- > 0) {
			var mis = allMissions[i];
			if(mis.data.slotIndex >= 0 || mis.data.slotIndex == -10) {
				ActivateMission(mis);
			} 
		}
	}


	public static Mission2 Get(string id) {
		Mission2 mis = null;
		allMissionsDictionary.TryGetValue(id, out mis);
		return mis;
	}

	/// <summary>
	/// Increment(t) with the default amount sends the bare trigger, exactly like Call(t). Any other
	/// amount sends the suffixed trigger with the amount.
	/// </summary>
	public static void Increment(string trigger, float amount = 1) {
		if(amount == 1)
			Call(trigger);
		else
			caller.Call(trigger + "ISUFFIX", amount);
	}

	public static void Set(string trigger, float amount = 1) {
		caller.Call(trigger + "SSUFFIX", amount);
	}

	public static void Check(string trigger) {
		caller.Call(trigger + "CSUFFIX");
	}

	public static void Call(string trigger) {
		caller.Call(trigger);
	}

	public static void ActivateMission(Mission2 miss) {
		activeMissions.Add(miss.data);
	}

	public static void DeactivateMission(Mission2 miss) {
		activeMissions.Remove(miss.data);
	}



	/// <summary>
	/// Returns the available mission with the lowest level, jittered by up to 0.1 so equal levels
	/// are chosen at random, then marks it selected and adds its data to activeMissions. With
	/// forceNoIgnore the jitter replaces the level, so the pick is near random among candidates.
	/// Example: a first candidate at level 3 scores about 3, and a later level 5 scores 4.9 to 5.1
	/// and loses.
	/// </summary>
	public static Mission2 PickMission(bool forceNoIgnore = false) {

		var activeGroups = new List<string>();
		var maxGroups = new Dictionary<string, int>();

		// Walks backwards so RemoveAt does not skip entries. The collected groups bar any other
		// mission of a group already in play.
		var i = activeMissions.Count;
		while(i-- > 0) {
			var data = activeMissions[i];

			var mis = Get(data.id);
			if(mis != null) {
				var group = mis.group;
				if(!string.IsNullOrEmpty(group)) {
					activeGroups.Add(group);
				}
			} else {
				activeMissions.RemoveAt(i);
			}
		}
		
		Mission2 pickedMis = null;
		
		var availables = GetAvailableMissions();

		var score = 1000000f;
		i = availables.Count;
		while(i-- > 0) {
			var mis = availables[i];
			if(mis.state != Mission2State.available)
				continue;

			if(!string.IsNullOrEmpty(mis.group) && activeGroups.Contains(mis.group))
				continue;


			// The first mission seen in a group records its level. Later ones in that group with a
			// higher level are skipped.
			if(maxGroups.ContainsKey(mis.group) && maxGroups[mis.group] < mis.level) 
				continue;

			maxGroups[mis.group] = mis.level;

			float trueScore = mis.level;
			if(trueScore < score) {
				trueScore += UnityEngine.Random.Range(-.1f, .1f);
				if(forceNoIgnore)
					trueScore = UnityEngine.Random.Range(-.1f, .1f);
			} else if(trueScore > score) {
				trueScore -= UnityEngine.Random.Range(-.1f, .1f);
				if(forceNoIgnore)
					trueScore = UnityEngine.Random.Range(-.1f, .1f);
			}

			if(trueScore < score) {
				score = trueScore;
				pickedMis = mis;
			}
		}
		
		
		if(pickedMis != null) {
			pickedMis.state = Mission2State.selected;
			activeMissions.Add(pickedMis.data);
		}

		// Runs when nothing was picked, more than 70 missions are finished and this is not already
		// a forced retry. It unlocks "newGamePlus" and retries; if that fails, Unlock(null) turns
		// on unlockAll for one last try. Forced retries skip this block, so the recursion stops.
		if(pickedMis == null && SaveObject.Get<MissionSave>().finishedIds.Count > 70 && !forceNoIgnore) {
			Unlock("newGamePlus");
			var mis = PickMission(true);
			if(mis == null) {
				Unlock(null);
				mis = PickMission(true);
			}
			return mis;
		}
		return pickedMis;
	}

	public static void BeginGameplaySession() {
		if(!started)
			return;
		var i = activeMissions.Count;
		while(i-- > 0) {
			Get(activeMissions[i].id).CallBeginGameplay();
		}
	}

	public static void EndGameplaySession() {
		var i = activeMissions.Count;
		while(i-- > 0) {
			Get(activeMissions[i].id).CallEndGameplay();
		}
	}

	public static void PauseGameplaySession() {
		var i = activeMissions.Count;
		while(i-- > 0) {
			Get(activeMissions[i].id).CallPause();
		}
	}

	public static void ResumeGameplaySession() {
		var i = activeMissions.Count;
		while(i-- > 0) {
			Get(activeMissions[i].id).CallResume();
		}
	}

	public static void SubmitAllAchievements() {
		if(!started)
			return;
		caller.Call("submitAll");
	}

	public static void FinishMission(Mission2 mission) {
		if(finishedMissions == null) {
			Debug.LogError("must provide a list of finishedMissions through StartWithLoadedLists, assure the list is saved somewhere outside if you want the unlocks to be persistent");
			return;
		}
		finishedMissions.Add(mission.id);
		DeactivateMission(mission);
	}

	public static void Unlock(string toUnlock) {
		if(unlocks == null) {
			Debug.LogError("must provide a list of unlocks through StartWithLoadedLists, assure the list is saved somewhere outside if you want the unlocks to be persistent");
			return;
		}
		// A null key sets unlockAll in the save and is still added to the list. Every mission's
		// lock is then rechecked.
		if(toUnlock == null) {
			SaveObject.Get<MissionSave>().unlockAll = true;
		}
		if(!unlocks.Contains(toUnlock))
			unlocks.Add(toUnlock);


		var i = allMissions.Count;
		while(i-- > 0) {
			var miss = allMissions[i];
			CheckLocks(miss);
		}
	}

	/// <summary>
	/// A mission may open when it has no lock ids, all of them are unlocked, or unlockAll is set.
	/// Otherwise any open mission that is not accomplished or selected goes back to locked, so a
	/// finished mission relocks when its lock is removed.
	/// </summary>
	public static void CheckLocks(Mission2 miss) {
		var can = miss.lockIds == null || miss.lockIds.Length == 0 || MissionUnlocked(miss.lockIds) || SaveObject.Get<MissionSave>().unlockAll;
		if(miss.state == Mission2State.locked && can) {
			miss.state = Mission2State.available;
		}
		else if(miss.state != Mission2State.locked && !can && miss.state != Mission2State.accomplished && miss.state != Mission2State.selected) {
			miss.state = Mission2State.locked;
		}
	}

	internal static void Lock(string toLock) {
		if(unlocks == null) {
			Debug.LogError("must provide a list of unlocks through StartWithLoadedLists, assure the list is saved somewhere outside if you want the unlocks to be persistent");
			return;
		}
		if(unlocks.Contains(toLock))
			unlocks.Remove(toLock);
		
		var i = allMissions.Count;
		while(i-- > 0) {
			var miss = allMissions[i];
			CheckLocks(miss);
		}
	}
}
