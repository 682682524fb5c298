/*
 * Manages a carvable door as a grid of sections, each holding a 64-bit mask of which dots remain.
 * The masks are saved per step in Progress.doors, and pickups placed on the door are saved as
 * packed integers in Progress.doorAssets. beginInstantiate sizes the grid from the child renderer
 * and queues InitiateDoorLoad, which creates, pads or reuses the saved masks and respawns the
 * pickups; beginInstantiate2 then hands the grid to DoorGraphics. Each fixedUpdate walks a carve
 * point toward the character and calls VerifyDistanceSections, which loads nearby PartSections,
 * clears dots under the radius and collects touched pickups. Sections read the shared state
 * through the static currentManager, so it must be set before any section loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CakePartManager : MonoBehaviour {
	/// <summary>
	/// Indexed [row, column]; built in beginInstantiate with numSteps.x rows and numSteps.y
	/// columns.
	/// </summary>
	public PartSection[,] allParts;
	public static CakePartManager currentManager;
	public float speedRemovedPerBlock;
	public float percentSlow;
	public float speedNeededPerBlockWeaken;
	/// <summary>
	/// Mask that replaces -1 when a section's dots are loaded or first cut.
	/// </summary>
	public static long fullChart;
	public int currentStep;
	/// <summary>
	/// Last carve point; zero means none yet, so the next fixedUpdate starts at the character.
	/// </summary>
	private Vector3 lastFrom;
	public Puppet pup;
	private Renderer bounds;
	/// <summary>
	/// x is the row count taken from the renderer height and y the column count taken from its
	/// width; zero means Awake has not sized the grid yet.
	/// </summary>
	private Vector2 numSteps;
	public DoorGraphics graphics;
	public Progress prog;
	/// <summary>
	/// Offset added to the character's position to get the carve point.
	/// </summary>
	private Vector3 decal = new Vector3(-15, 15);
	/// <summary>
	/// Maps each spawned pickup to its packed save code, so the code can be removed from
	/// Progress.doorAssets when the pickup is collected.
	/// </summary>
	public Dictionary<Transform, int> doorAssetDict;
	public List<Transform> allDoorAssets;

	public bool touchChar;

	/// <summary>
	/// Local offsets of the dots in one section, halved when used; entry i matches bit i of the
	/// section mask, so a section has up to 56 dots.
	/// </summary>
	public static Vector3[] SectionPos = {
		new Vector3(132f, -196.6f, -1f),
		new Vector3(205.7043f, -238.7952f, -1f),
		new Vector3(57.39746f, -238.7952f, -1f),
		new Vector3(-17.20264f, -196.6f, -1f),
		new Vector3(-239.8318f, -238.7952f, -1f),
		new Vector3(-91.5249f, -238.7952f, -1f),
		new Vector3(-166.1292f, -196.6f, -1f),
		new Vector3(280f, -196.6f, -1f),
		new Vector3(280f, -113f, -1f),
		new Vector3(-166.1292f, -113f, -1f),
		new Vector3(-91.5249f, -155f, -1f),
		new Vector3(-239.8318f, -155f, -1f),
		new Vector3(-17.20264f, -113f, -1f),
		new Vector3(57.39746f, -155f, -1f),
		new Vector3(205.7043f, -155f, -1f),
		new Vector3(131.1001f, -113f, -1f),
		new Vector3(131.1001f, 55f, -1f),
		new Vector3(205.7043f, 13f, -1f),
		new Vector3(57.39746f, 13f, -1f),
		new Vector3(-17.20264f, 55f, -1f),
		new Vector3(-239.8318f, 13f, -1f),
		new Vector3(-91.5249f, 13f, -1f),
		new Vector3(-166.1292f, 55f, -1f),
		new Vector3(280f, 55f, -1f),
		new Vector3(280f, -29f, -1f),
		new Vector3(-166.1292f, -29f, -1f),
		new Vector3(-91.5249f, -71f, -1f),
		new Vector3(-239.8318f, -71f, -1f),
		new Vector3(-17.20264f, -29f, -1f),
		new Vector3(57.39746f, -71f, -1f),
		new Vector3(205.7043f, -71f, -1f),
		new Vector3(131.1001f, -29f, -1f),
		new Vector3(131.1001f, 139.5f, -1f),
		new Vector3(205.7043f, 97.5f, -1f),
		new Vector3(57.39746f, 97.5f, -1f),
		new Vector3(-17.20264f, 139.5f, -1f),
		new Vector3(-239.8318f, 97.5f, -1f),
		new Vector3(-91.5249f, 97.5f, -1f),
		new Vector3(-166.1292f, 139.5f, -1f),
		new Vector3(280f, 139.5f, -1f),
		new Vector3(280f, 223.5f, -1f),
		new Vector3(-91.5249f, 181.5f, -1f),
		new Vector3(-239.8318f, 181.5f, -1f),
		new Vector3(57.39746f, 181.5f, -1f),
		new Vector3(205.7043f, 181.5f, -1f),
		new Vector3(131.1001f, 223.5f, -1f),
		new Vector3(-17.20264f, 223.5f, -1f),
		new Vector3(-166.1292f, 223.5f, -1f),
		new Vector3(205.7043f, 266f, -1f),
		new Vector3(57.39746f, 266f, -1f),
		new Vector3(-91.5249f, 266f, -1f),
		new Vector3(-239.8318f, 266f, -1f),
		new Vector3(280f, 308f, -1f),
		new Vector3(131.1001f, 308f, -1f),
		new Vector3(-17.20264f, 308f, -1f),
		new Vector3(-166.1292f, 308f, -1f)
	};
	/// <summary>
	/// Section size: x is the width of a column, y the height of a row.
	/// </summary>
	public static Vector2 steps = new Vector2(297.4f, 295);

	void Awake() {
		// A nonzero grid size means setup already ran, since beginInstantiate may call Awake
		// itself.
		if (numSteps.sqrMagnitude != 0) {
			return;
		}
		pup = GetComponentInParent<Puppet>();
		bounds = GetComponentInChildren<Renderer>();
		// Example: a renderer 1180 high gives floor(1180 / 295) = 4 rows.
		numSteps = new Vector2(Mathf.Floor(bounds.bounds.extents.y*2 / steps.y), Mathf.Floor(bounds.bounds.extents.x*2 / steps.x));
		graphics = GetComponent<DoorGraphics>();
		prog = SaveObject.Get<Progress>();
	}

	/// <summary>
	/// Indexed by the asset number packed in the top digits of a saved pickup code.
	/// </summary>
	private string[] assetLookup = new[] { "Doors/DoorBomb", "Doors/DoorCash", "Doors/DoorChestPiece" };
	void InitiateDoorLoad() {
		// A fresh door is built when none is saved for this step, or when a new rift is starting,
		// which replaces any saved door.
		if (prog.doors.Count <= currentStep || prog.doors[currentStep] == null || (prog.newRift && GameHelper.instance.riftLevel > 0)) {
			//if no door, instantiate it!
			long[][] door = new long[(int)numSteps.x][];
			for (int i = door.Length; i --> 0;) {
				door[i] = new long[(int)numSteps.y];
			}
			if (prog.newRift && GameHelper.instance.riftLevel > 0) {
				bool replaced = false;
				// Pads with nulls so the new door lands at index currentStep.
				while (prog.doors.Count < currentStep) {
					prog.doors.Add(null);
					replaced = true;
				}
				if (replaced || prog.doors.Count == currentStep) {
					prog.doors.Add(door);
				} else {
					prog.doors[currentStep] = door;
				}

			} else if (prog.doors.Count <= currentStep) {
				prog.doors.Add(door);
			} else {
				prog.doors[currentStep] = door;
			}
			for (int j = door.Length; j-- > 0; ) {
				for (int i = door[j].Length; i-- > 0;) {
					// -1 sets every bit, which PartSection reads as every dot present.
					door[j][i] = -1;
				}
			}

			//randomize door asset

			if (prog.newRift && GameHelper.instance.riftLevel > 0) {
				bool replaced = false;
				while (prog.doorAssets.Count < currentStep) {
					prog.doorAssets.Add(null);
					replaced = true;
				}
				if (replaced || prog.doorAssets.Count == currentStep) {
					prog.doorAssets.Add(new List<int>());
				} else {
					prog.doorAssets[currentStep] = new List<int>();
				}

			} else if (prog.doorAssets.Count <= currentStep) {
				prog.doorAssets.Add(new List<int>());
			} else {
				prog.doorAssets[currentStep] = new List<int>();
			}
			// Steps beyond the level's list reuse its last asset set.
			DoorAsset[] doorAssets = GameHelper.instance.currentLevel.doorAssets[Mathf.Min(GameHelper.instance.currentLevel.doorAssets.Length - 1, currentStep)];
			for (int i = doorAssets.Length; i --> 0; ) {
				FirstSpawn(doorAssets[i]);
			}
			if (prog.newRift && GameHelper.instance.riftLevel > 0) {
				// Cleared only after both lists are rebuilt, so the rift reset runs once.
				prog.newRift = false;
			}
		} else {
			// A saved door whose shape differs from the grid is padded: existing cells keep their
			// values, missing cells and rows get -1, and rows past numSteps.x are dropped.
			if (numSteps.y != prog.doors[currentStep].Length || numSteps.x != prog.doors[currentStep][0].Length) {
				//if mismatch, then get saved and edit
				long[][] editedDoor;
				long[][] door = prog.doors[currentStep];

				List<long[]> editedDoorList = new List<long[]>();
				int row = -1;
				while (++row < numSteps.x) {
					int column = -1;
					List<long> editedDoorRow = new List<long>();
					if (row < door.Length) {
						editedDoorRow = new List<long>(door[row]);
						column = editedDoorRow.Count - 1;
					}
					while (++column < numSteps.y) {
						editedDoorRow.Add(-1);
					}
					editedDoorList.Add(editedDoorRow.ToArray());
				}
				editedDoor = editedDoorList.ToArray();
				prog.doors[currentStep] = editedDoor;

			}
		}
		// Pickups from an earlier load are destroyed before respawning from the saved codes.
		for (int i = allDoorAssets.Count; i --> 0; ) {
			Destroy(allDoorAssets[i].gameObject);
		}
		doorAssetDict = new Dictionary<Transform, int>();
		allDoorAssets = new List<Transform>();
		for (int i = prog.doorAssets[currentStep].Count; i --> 0; ) {
			SpawnDoorAsset(prog.doorAssets[currentStep][i]);
		}
	}

	/// <summary>
	/// Decodes asset*100000000 + x*10000 + y; e.g. 103501200 gives asset 1, x 350, y 1200, placed
	/// at z -6.
	/// </summary>
	private void SpawnDoorAsset(int savedDoorAsset) {
		int original = savedDoorAsset;

		int asset = savedDoorAsset / 100000000;
		Transform doorAsset = Puppet.instantiate(assetLookup[asset]).transform;
		doorAsset.parent = transform;
		savedDoorAsset -= asset * 100000000;
		int dx = savedDoorAsset / 10000;
		savedDoorAsset -= dx*10000;
		Vector3 local = new Vector3(dx, savedDoorAsset, -6);
		doorAsset.localPosition = local;
		allDoorAssets.Add(doorAsset);
		doorAssetDict.Add(doorAsset, original);
	}

	/// <summary>
	/// Picks a random spot inside the renderer bounds, scaled by the asset's min and max percents,
	/// moves it away from pickups already saved and appends its packed code to this step's list,
	/// which must already exist.
	/// </summary>
	void FirstSpawn(DoorAsset doorAsset) {
		Vector3 local = new Vector3();
		bounds = GetComponentInChildren<Renderer>();

		local = new Vector2(UnityEngine.Random.Range((bounds.bounds.extents.x - 200) * 2 * doorAsset.minPercent.x, (bounds.bounds.extents.x - 400) * 2 * doorAsset.maxPercent.x) + 100, UnityEngine.Random.Range((bounds.bounds.extents.y - 400) * 2 * doorAsset.minPercent.y, (bounds.bounds.extents.y - 400) * 2 * doorAsset.maxPercent.y) + 200);

		List<int> lastSaved = prog.doorAssets[Mathf.Min(prog.doorAssets.Count - 1, currentStep)];
		float minDistance = 350;
		for (int i = lastSaved.Count; i-- > 0; ) {
			long doorPosition = lastSaved[i];
			int asset = (int)(doorPosition / 100000000L);
			doorPosition -= asset * 100000000;
			int dx = (int)(doorPosition / 10000L);
			doorPosition -= dx * 10000;
			Vector3 local2 = new Vector3(dx, doorPosition, asset);
			// When the spot is too close to a saved pickup, it is moved onto the circle
			// minDistance from that pickup and the scan restarts from the end with minDistance 50
			// smaller.
			if ((local - local2).sqrMagnitude < minDistance * minDistance) {
				local = local2 + (local - local2).normalized * minDistance;
				i = lastSaved.Count;
				minDistance -= 50;
			}
		}
		local.x = Mathf.Max(0, local.x);
		// Keeping y within 100..3800 keeps it below the 10000 multiplier of the packed code.
		local.y = Mathf.Clamp(local.y, 100, 3800);
		local.z = doorAsset.asset;
		lastSaved.Add((int)local.z * 100000000 + (int)local.x * 10000 + (int)local.y);
	}

	/// <summary>
	/// Walks lastFrom toward the character in steps of half the carve radius and carves at each
	/// stop, with at most 11 stops per call.
	/// </summary>
	public void fixedUpdate() {
		touchChar = true;
		if (lastFrom == Vector3.zero) {
			lastFrom = MainChar.instance.transform.position + decal;
		}

		float speed = MainChar.instance.cakeCarveRadius;
		int count = 10;
		while (true) {
			Vector3 distance = (MainChar.instance.transform.position + decal - lastFrom);
			if (distance.sqrMagnitude > speed*speed*0.5f) {
				lastFrom += distance.normalized*speed*0.5f;
			} else {
				lastFrom = MainChar.instance.transform.position + decal;
			}
			VerifyDistanceSections(lastFrom, speed); 
			if (lastFrom == MainChar.instance.transform.position + decal) {
				break;
			}
			if (count-- <= 0) {
				break;
			}
		}
		// The next call starts from a point offset back on x by the character's speed, capped at
		// GameHelper.maxDoorSpeed.
		lastFrom = MainChar.instance.transform.position + decal - new Vector3(Mathf.Min(MainChar.instance.generalSpeed, GameHelper.maxDoorSpeed), 0);
	}

	/// <summary>
	/// Converts the area to check into grid indices and calls InRange on each section in it; a
	/// chanceToDestroy below 1 leaves some dots standing, and only calls above 0.9 also collect
	/// pickups.
	/// </summary>
	public void VerifyDistanceSections(Vector2 from, float radius, float chanceToDestroy = 1) {
		Vector2 clampFrom = from;
		Vector2 camPos = Cameraman.inst.transform.position - transform.position;
		clampFrom -= (Vector2)transform.position + steps * 0.5f;
		Vector2 min;
		Vector2 max;
		// While the character carves, a fixed window around the camera is loaded; otherwise only a
		// square of half-size radius + 300 around the point is loaded.
		if (touchChar) {
			min = camPos - new Vector2(800, 550);
			max = camPos + new Vector2(1100, 700);
		} else {
			min = clampFrom - new Vector2(radius + 300, radius + 300);
			max = clampFrom + new Vector2(radius + 300, radius + 300);
		}
		int xLength = allParts.GetLength(0);
		int yLength = allParts.GetLength(1);
		// The x bounds count columns and the y bounds count rows, so each is clamped to the
		// matching grid length.
		min.x = Mathf.Clamp(Mathf.Round(min.x / (steps.x)), 0, yLength);
		min.y = Mathf.Clamp(Mathf.Round(min.y / (steps.y)), 0, xLength);
		max.x = Mathf.Clamp(Mathf.Round(max.x / (steps.x)), 0, yLength);
		max.y = Mathf.Clamp(Mathf.Round(max.y / (steps.y)), 0, xLength);
		for (int i = (int)max.x; i-- > (int)min.x; ) {
			for (int x = (int)max.y; x-- > (int)min.y; ) {
				PartSection ptr = allParts[x, i];
				ptr.InRange(from, radius, chanceToDestroy);
			}
		}

		if (chanceToDestroy > 0.9f) {
			CheckIfTouchedDoorAsset(from, radius);
		}
	}

	void CheckIfTouchedDoorAsset(Vector2 from, float radius) {
		from -= (Vector2)transform.position;
		// Pickups are hit 120 units further out than the carve radius.
		float distanceRadius = (radius + 120) * (radius + 120);
		for (int i = allDoorAssets.Count; i-- > 0; ) {
			// A collected pickup is removed from the list, and its handler can recurse back here,
			// so the index is pulled back into range (none left ends the loop).
			i = Mathf.Min(allDoorAssets.Count - 1, i);
			if (i < 0) break;
			Vector2 dA = (Vector2)allDoorAssets[i].localPosition - from;
			if (dA.sqrMagnitude < distanceRadius) {
				Transform target = allDoorAssets[i];
				int dont = doorAssetDict[allDoorAssets[i]];
				// Only a code that is still saved counts, so a pickup is collected once.
				if (prog.doorAssets[currentStep].Remove(dont)) {
					allDoorAssets.RemoveAt(i);
					if (touchChar) {
						// touchChar is off while the pickup reacts, so any carve it triggers does
						// not slow the character; it is turned back on afterwards.
						touchChar = false;
						target.SendMessage("TouchedByChar");
						touchChar = true;
					} else {
						target.SendMessage("Touched");
					}
				}
			}
		}
	}

	void notInAnymore(PartSection sect) {
		sect.Unload();
	}

	/// <summary>
	/// Calls Awake first if the grid is not sized yet; percentSlow scales how much each cut dot
	/// slows the character.
	/// </summary>
	internal void beginInstantiate(float speedNeededPerBlock, float speedRemovedPerBlock, int currentStep, float percentSlow) {
		if (numSteps.sqrMagnitude == 0) {
			Awake();
		}
		PuppetMaster.WaitToDo(InitiateDoorLoad, 0, "beginInstanteien");
		this.currentStep = currentStep;
		this.speedRemovedPerBlock = speedRemovedPerBlock * percentSlow;
		this.speedNeededPerBlockWeaken = 10;
		currentManager = this;

		allParts = new PartSection[(int)numSteps.x,(int)numSteps.y];
		for (int i = allParts.GetLength(0); i -->0; ) {
			for (int x = allParts.GetLength(1); x-- > 0; ) {
				// PartSection takes (column, row), matching the [row, column] index.
				allParts[i, x] = new PartSection(x,i);
			}	
		}
	}


	public void beginInstantiate2() {
		graphics.StartDoor(transform, allParts);
	}

	/// <summary>
	/// Averages the remaining fraction of every section and inverts it; e.g. two sections at 1 and
	/// 0.5 give 1 - 0.75 = 0.25 eaten.
	/// </summary>
	public float percentEaten {
		get {
			float percent = 0;
			float dots = 0;
			for (int i = allParts.GetLength(0); i-- > 0;) {
				for (int x = allParts.GetLength(1); x-- > 0;) {
					float n = allParts[i, x].percent;
					percent += n;
					dots++;
				}
			}
			return 1 - (percent) / dots; //because u start out "empty"
		}
	}
}

/// <summary>
/// One grid cell of the door: it reads its dot mask from the saved door row, creates a Part for
/// each set bit when loaded and clears bits as dots are carved.
/// </summary>
public class PartSection {
	public bool loaded;
	public bool enabled;
	public Vector2 localPosition;
	public string name;
	List<Part> positions = new List<Part>();
	/// <summary>
	/// Row array of the saved door, so writes through mySection change the saved row.
	/// </summary>
	long[] _mySection;
	/// <summary>
	/// x is this section's column and y its row.
	/// </summary>
	private int x;
	private int y;
	/// <summary>
	/// Handle for the scheduled Unload; InRange resets its time so a section in use stays loaded.
	/// </summary>
	Delay myDelay;
	private long[] mySection {
		get {
			if (_mySection == null) {
				_mySection = CakePartManager.currentManager.prog.doors[CakePartManager.currentManager.currentStep][y];
			}
			return _mySection;
		}
	}

	// The method below is faster because doesn't have to go one by one of bits
	private int NumberOfSetBits(ulong i) {
		// Counts bits in parallel, first in pairs, then nibbles, then bytes; the multiply sums all
		// byte counts into the top byte, which the shift by 56 reads.
		i = i - ((i >> 1) & 0x5555555555555555UL);
		i = (i & 0x3333333333333333UL) + ((i >> 2) & 0x3333333333333333UL);
		return (int)((((i + (i >> 4)) & 0xF0F0F0F0F0F0F0FUL) * 0x101010101010101UL) >> 56);
	}

	public float percent {
		get {
			// -1 is full and 0 is empty; otherwise the result is the set-bit count over the 56 dot
			// positions, e.g. 28 bits gives 0.5.
			long here = mySection[x];
			if (here == -1) {
				return 1;
			}
			if (here == 0) {
				return 0;
			}
			//https://stackoverflow.com/questions/49948679/calculating-hamming-weight-number-of-set-bits-with-simd-vectorized-instructio
			//http://stackoverflow.com/questions/10439137/how-to-count-set-bits-in-a-64-bit-integer-in-c
			return (NumberOfSetBits((ulong)here) / 56f);
			
		}
	}

	public PartSection(int x, int y) {
		this.x = x;
		this.y = y;

		// Column*1000 + row, used as the key for this section's scheduled Unload.
		this.name = x * 1000 + y + "";

	}

	public Vector2 position {
		get {
			return localPosition + (Vector2)CakePartManager.currentManager.transform.position;
		}
	}
	internal void InRange(Vector2 from, float radius, float chanceToDestroy = 1) {
		if (!loaded) {
			Load();
		}
		// Pushes back the pending Unload, so only sections left out of recent checks unload.
		myDelay.time = 2;
		// Dots are only tested when the section centre is within 400 + radius of the point.
		if ((position - from).sqrMagnitude < (400 + radius) * (400 + radius)) {
			VerifyMyParts(from, radius, chanceToDestroy);
		}
	}

	/// <summary>
	/// Tests each loaded dot against the carve circle, iterating from the end because DestroyPart
	/// removes items from positions.
	/// </summary>
	void VerifyMyParts(Vector2 from, float radius, float chanceToDestroy = 1) {
		if (MainChar.instance.isDead || !MainChar.instance.inDoorMode) {
			return;
		}
		if (MainChar.instance.inCottonCandy) {
			radius *= 1.5f;
		}
		int interloop = positions.Count;
		Vector2 positoning = position;
		bool saveNow = false;

		for (; interloop-- > 0;) {
			Part ptr = positions[interloop];
			bool isTarget = false;
			if ((ptr.position + positoning - from).sqrMagnitude < radius * radius) {
				// Below full chance, dots within 5 units of the centre always go and each other
				// dot goes with probability chanceToDestroy.
				if (chanceToDestroy >= 1 || (ptr.position + positoning - from).sqrMagnitude < 5 * 5) {
					isTarget = true;
				}
				if (!isTarget) {
					isTarget = UnityEngine.Random.value < chanceToDestroy;
				}
				if (isTarget) {
					// When the character carves, each dot slows it by speedRemovedPerBlock (two
					// thirds of that in cotton candy, never under 0.05), and the dot is removed
					// only if SlowDown returns true.
					if (CakePartManager.currentManager.touchChar) {
						float slow = CakePartManager.currentManager.speedRemovedPerBlock;
						if (MainChar.instance.inCottonCandy) {
							slow *= 0.66f;
						}
						if (slow < 0.05f) {
							slow = 0.05f;
						}
						if (MainChar.instance.SlowDown(slow)) {
							DestroyPart(ptr);
						}
					} else {
						DestroyPart(ptr);
					}

					// Set for every chosen dot, even one that SlowDown kept, so the section
					// redraws.
					saveNow = true;
				}
			}
		}
		if (saveNow) {
			CakePartManager.currentManager.graphics.refresh(y, x);
		}
	}

	/// <summary>
	/// Clears the dot's bit, removes its graphic and Part, and returns true when the bit was
	/// already clear.
	/// </summary>
	bool DestroyPart(Part ptr) {
		long flip = 1;
		
		if (mySection[x] == -1) { //-1 means all
			mySection[x] = CakePartManager.fullChart;
		}
		bool tweenNow = ((mySection[x] & (flip << ptr.index)) == 0);
		mySection[x] &= ~(flip << (ptr.index & 63));
		CakePartManager.currentManager.graphics.removeDot(y, x, ptr.position);
		positions.Remove(ptr);
		return tweenNow;
	}

	void Enable() {
		enabled = true;
	}

	public void OutRange() {
	}


	/// <summary>
	/// Schedules Unload under this section's name, computes its local position and makes a dot and
	/// a Part for each set bit of the mask.
	/// </summary>
	void Load() {
		try {
			CakePartManager.currentManager.pup.WaitToDo(Unload, 1, name, UpdatePhase.Update);
			myDelay = CakePartManager.currentManager.pup.GetWaitToDo(name);
			long here = mySection[x];
			if (here == -1) {
				here = CakePartManager.fullChart;
			}
			// Example: column 1, row 0 gives x = 148.7 + 297.4 - 100 = 346.1 and y = 147.5 - 70 =
			// 77.5.
			localPosition = (Vector3)CakePartManager.steps * 0.5f + new Vector3(CakePartManager.steps.x*x, CakePartManager.steps.y*y, -1) + new Vector3(-100, -70);
			loaded = true;
			long flip = 1;


			CakePartManager.currentManager.graphics.StartSection(y, x, localPosition);
			for (int i = CakePartManager.SectionPos.Length; i --> 0;) {
				if (((flip << i) & here) != 0) {
					Vector2 realPoint = CakePartManager.SectionPos[i] * 0.5f;
					CakePartManager.currentManager.graphics.makeDot(y, x, realPoint);
					positions.Add(new Part(realPoint, i));
				}
			}

			CakePartManager.currentManager.graphics.refresh(y, x);
		} catch (Exception e) {
			Debug.LogError(e);

			CakePartManager.currentManager.prog.doors[CakePartManager.currentManager.currentStep] = null;
			SaveObject.progressCloud = FPI.RealProgress();
			SaveObject.Save();
			GameMaster.Restart();
		}
	}

	/// <summary>
	/// Drops the graphics and Parts but keeps the mask, so a later Load rebuilds the same dots.
	/// </summary>
	public void Unload() {
		CakePartManager.currentManager.graphics.RemoveSection(y, x);
		positions.Clear();
		loaded = false;
	}
}

/// <summary>
/// A single dot: its offset within the section and its bit index in the mask.
/// </summary>
public class Part {
	public Vector2 position;
	public int index;

	public Part(Vector2 position, int index) {
		this.position = position;
		this.index = index;
	}
}
