/*
 * Fills a fixed row of three slots with missions. FillMissionLineup goes slot by slot, reusing a
 * mission already tied to that slot and otherwise asking MissionMaster2.PickMission for one, then
 * pairs it with the slot's MissionSlot2. Reset clears the assignments and creates new slot
 * objects, so views must fetch slots again through GetSlot. Reload is Reset followed by a fresh
 * fill.
 */
using UnityEngine;

public class MissionPicker2 {
	public const int numberOfMissions = 3;
	public static bool showMissions = true;
	/// <summary>
	/// The index is the slot number, matching each mission's data.slotIndex.
	/// </summary>
	private static Mission2[] activeMissions = new Mission2[numberOfMissions];
	private static MissionSlot2[] slots = new MissionSlot2[numberOfMissions];
	
	public static void FillMissionLineup() {
		startSlots();
		var i = activeMissions.Length;
		while(i-- > 0) {
			var mis = GetMissionThatBelongsToSlot(i);
			if(mis == null) {
				AssignMissionToSlot(i);
			}
			else {
				activeMissions[i] = mis;
				mis.PairWithSlot(slots[i]);
			}
		}
	}

	private static bool slotsStarted = false;

	private static void startSlots() {
		if(slotsStarted)
			return;
		
		slotsStarted = true;
		var i = slots.Length;
		while(i-- > 0) {
			slots[i] = new MissionSlot2();
		}
		
	}

	/// <summary>
	/// Leaves the slot empty once picks reach the save's allowance. Each successful pick counts,
	/// the 15th relocks "newGamePlus", and slotIndex is set so GetMissionThatBelongsToSlot finds
	/// the mission after a reload.
	/// </summary>
	private static void AssignMissionToSlot(int i) {
		if(SaveObject.Get<MissionSave>().numMissionsPicked >= SaveObject.Get<MissionSave>().numMissionsAllowed) {
			slots[i].mission = null;
			return;
		}
		var mis = MissionMaster2.PickMission(false);
		if(mis != null) {
			SaveObject.Get<MissionSave>().numMissionsPicked++;
			if(SaveObject.Get<MissionSave>().numMissionsPicked == 15) {
				MissionMaster2.Lock("newGamePlus");
			}
			mis.data.slotIndex = i;
			activeMissions[i] = mis;
			mis.PairWithSlot(slots[i]);

		}
		else {
			slots[i].mission = null;
		}

	}

	public static bool hasMission {
		get {
			var i = activeMissions.Length;
			while(i-- > 0) {
				if(activeMissions[i] != null)
					return true;
			}
			return false;
		}
	}

	public static bool hasMissionAccomplished {
		get {
			var i = activeMissions.Length;
			while(i-- > 0) {
				if(activeMissions[i] != null) {
					if(activeMissions[i].data.state == Mission2State.accomplished || activeMissions[i].data.state == Mission2State.finished)
						return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Searches MissionMaster2.activeMissions only when the slot is empty locally. If two entries
	/// claim the slot and the one found earlier has "initial" in its id, that one is locked, set to
	/// -100 and removed in favour of the current one. Otherwise the current one is set to -100 and
	/// removed.
	/// </summary>
	private static Mission2 GetMissionThatBelongsToSlot(int slot) {
		var mis = activeMissions[slot];
		Mission2 attMis = null;
		
		if(mis == null) {
			var i = MissionMaster2.activeMissions.Count;
			while(i-- > 0) {
				if(MissionMaster2.activeMissions.Count > 0 && MissionMaster2.activeMissions[i].slotIndex == slot) {
					if(attMis != null) {
						if(attMis.id.Contains("initial")) {
							attMis.data.slotIndex = -100;
							attMis.state = Mission2State.locked;
							MissionMaster2.activeMissions.Remove(attMis.data);
							attMis = MissionMaster2.Get(MissionMaster2.activeMissions[i].id);
						}
						else {
							MissionMaster2.activeMissions[i].slotIndex = -100;
							MissionMaster2.CheckLocks(MissionMaster2.Get(MissionMaster2.activeMissions[i].id));
							MissionMaster2.activeMissions.RemoveAt(i);
						}
					} else {
						attMis = MissionMaster2.Get(MissionMaster2.activeMissions[i].id);
					}
				}
			}
		}
		if(attMis != null)
			return attMis;
		return mis;
	}

	public static void CollectAchievedMissions() {
		var i = activeMissions.Length;
		while(i-- > 0) {
			var mis = activeMissions[i];
			if(mis != null && (mis.state == Mission2State.accomplished || mis.state == Mission2State.finished)) {
				CollectMission(mis);
			}
		}
	}
	
	
	/// <summary>
	/// Removes each slot's mission data from the master list before clearing the slots.
	/// </summary>
	public static void ResetAndRemoveSelectedMissions() {
		var i = activeMissions.Length;
		while(i-- > 0) {
			var mis = GetMissionThatBelongsToSlot(i);
			if(mis != null) {
				MissionMaster2.activeMissions.Remove(mis.data);
			}
		}
		
		Reset();
	}
	
	public static void Reset() {
		activeMissions = new Mission2[numberOfMissions];
		slotsStarted = false;
		startSlots();
	}

	public static MissionSlot2 GetSlot(int slot) {
		startSlots();
		return slots[slot];
	}


	/// <summary>
	/// Clears the slot only for an index from 0 to 2; GetCollected runs either way.
	/// </summary>
	public static void CollectMission(Mission2 miss) {
		if(miss.data.slotIndex >= 0 && miss.data.slotIndex < activeMissions.Length)
			activeMissions[miss.data.slotIndex] = null;
		miss.GetCollected();
	}

	public static void Reload() {
		Reset();
		FillMissionLineup();
	}

}
