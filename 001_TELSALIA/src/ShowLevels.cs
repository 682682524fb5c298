/*
 * Lays out pooled level markers evenly between x 0 and the "right" child: one per item level, or
 * keysForChest.Length - 2 for the chest. ShowLevelsPart.start marks each marker acquired or not,
 * and leftover markers are parked at world position -1000.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowLevels : ShopItemPart {

	float leftmost;
	float rightmost;
	public GameObject[] allLevels;
	List<GameObject> allLevelsL;
	public bool isChest;

	void Awake() {
		leftmost = 0;
		rightmost = transform.FindChild("right").localPosition.x;
		if(isChest)
			Master.caller.Listen("updateUpgradeChest", updateChest);
	}

	void OnEnable()
	{
		if(isChest)
			updateChest();
	}
	public override void UpdateMe() {
		if(isChest)
			updateChest();
		allLevelsL = new List<GameObject>(allLevels);
		var span = rightmost-leftmost;
		// With a span of 300 and maxLevel 5, unit is 60 and the markers are centred at 30, 90,
		// 150, 210 and 270.
		var unit = span/item.maxLevel;
		int i = item.maxLevel;
		// Picks markers in a repeatable order seeded by the title: rng adds a character code mod
		// 10, and index = rng * i mod the remaining count. allLevels must hold at least maxLevel
		// markers.
		var rng =  (int)item.curTitle.Length;
		while(i-->0) {
			float xPos = leftmost + unit*(i+0.5f);
			rng+=item.curTitle[Mathf.Min(i,item.curTitle.Length-1)];
			rng%=10;
			int toIndex = (rng*i)%allLevelsL.Count;
				GameObject toUse = allLevelsL[toIndex];

				allLevelsL.RemoveAt(toIndex);
			toUse.transform.localPosition = new Vector3(xPos,0,-1);
			toUse.GetComponent<ShowLevelsPart>().start(unit, i+1, i<item.level);
		}
		i = allLevelsL.Count;
		while(i-->0){
			allLevelsL[i].transform.position = new Vector3(-1000,-1000,-1000);
		}
		base.UpdateMe();
	}
	/// <summary>
	/// Takes markers in array order. Marker i is acquired when i &lt; chestLevel - 1, so chest
	/// level 3 marks the first two.
	/// </summary>
	void updateChest()
	{
		allLevelsL = new List<GameObject>(allLevels);
		var span = rightmost-leftmost;
		var unit = span/(ShopStats.keysForChest.Length - 2);
		int i = ShopStats.keysForChest.Length - 2;
			while(i-->0) {
			float xPos = leftmost + unit*(i+0.5f);
				int toIndex = 0;
				GameObject toUse = allLevelsL[toIndex];
				allLevelsL.RemoveAt(toIndex);
				toUse.transform.localPosition = new Vector3(xPos,0,-1);
				toUse.GetComponent<ShowLevelsPart>().start(unit, i+1, i<(SaveObject.Get<Progress>().chestLevel-1));
			}

			i = allLevelsL.Count;
			while(i-->0){
				allLevelsL[i].transform.position = new Vector3(-1000,-1000,-1000);
			}

	}
}
