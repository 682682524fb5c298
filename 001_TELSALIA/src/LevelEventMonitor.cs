using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks the level's timeline during a run: places each door and one-time special item in the
/// level container shortly before the run's distance reaches its time (the level's last door
/// starts the ending), and moves the spawn step on when a door is passed.
/// </summary>
public class LevelEventMonitor {
	public class SkyPosition {
		public float initialY;
	}

	public static int numDoors;
	const float lookAhead = 4000;
	const int riftDoorDistance = 75000;

	public SkyPosition CloudSkyPosition = new SkyPosition();
	List<LevelEvent> events;
	int next, doorsPlaced;
	bool inRift;

	public void start(List<LevelEvent> levelEvents) {
		numDoors = 0;
		events = levelEvents;
		// The next special the player has not caught joins the timeline, for its item and its peg.
		if (GameHelper.instance.currentLevel is Level1) {
			foreach (LevelEvent e in Level1.specialLevelEvents) {
				if (!events.Contains(e)) events.Add(e);
			}
			events.Sort((a, b) => a.time - b.time);
		}
		// The level's length (its last door), which a rift's distance adds to when the story is finished.
		FPI.inst.totalDistance = events[events.Count - 1].time;
		GameMaster.allPlaysPuppet.SetUpdate(update, "levelEventMonitor");
	}

	public void TurnOff() {
		GameMaster.allPlaysPuppet.SetUpdate(null, "levelEventMonitor");
	}

	/// <summary>
	/// step -1 means the next one. Steps past the level's spawn tables keep the last table.
	/// </summary>
	public void changeStep(int step, float distance) {
		GameHelper gh = GameHelper.instance;
		gh.currentStep = step < 0 ? gh.currentStep + 1 : step;
		if (gh.currentStep < gh.currentLevel.SpawnInfos.Length) {
			gh.BeginSpawn(gh.currentStep, distance);
		}
	}

	/// <summary>
	/// A rift is a single stretch ending at its own door; the distance line reads the same list.
	/// </summary>
	public void ChangeRift(int riftLevel) {
		inRift = true;
		events = new List<LevelEvent> { new LevelEvent(riftDoorDistance, "door", -1) };
		GameHelper.instance.currentLevel.events = events;
		FPI.inst.totalDistance = riftDoorDistance;
		MissionMaster2.Call("setRiftDistance");
		next = 0;
		GameMaster.allPlaysPuppet.SetUpdate(update, "levelEventMonitor");
	}

	void update() {
		GameHelper gh = GameHelper.instance;
		if (gh == null) return;
		while (next < events.Count && events[next].time - gh.distance < lookAhead) {
			Place(events[next++], gh);
		}
	}

	void Place(LevelEvent e, GameHelper gh) {
		bool door = e.type == "door";
		string path = door ? "Doors/Door" + (inRift ? 6 : Mathf.Min(++doorsPlaced, 5)) : "LevelEvents/" + e.type;
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null) {
			Debug.LogError("Cannot find asset " + path);
			return;
		}
		// The item keeps its prefab height and depth; x puts it as far ahead as its time is.
		Vector3 pos = prefab.transform.position;
		pos.x = MainChar.instance.transform.position.x + e.time - gh.distance;
		GameObject go = Puppet.instantiate(path, pos);
		go.transform.parent = gh.levelContainer;
		if (!door) {
			go.GetComponent<LevelEventItem>().id = e.id;
		} else if (!inRift && e == events[events.Count - 1]) {
			// The ending starts as the wrestler enters the last door, not before it.
			go.GetComponent<Puppet>().Listen("nextDoor", () => gh.isEnding = true);
		}
	}
}
