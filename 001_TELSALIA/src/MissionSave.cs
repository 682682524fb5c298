/*
 * A component that holds mission state: allowed and picked counts, active Mission2Data entries,
 * and strings for finished ids and unlocks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionSave : MonoBehaviour {
	public int numMissionsAllowed;
	public int numMissionsPicked = 0;
	public List<Mission2Data> activeMissions = new List<Mission2Data>();
	public List<string> finishedIds = new List<string>();
	public List<string> unlocks = new List<string>();
	public bool unlockAll;
}
