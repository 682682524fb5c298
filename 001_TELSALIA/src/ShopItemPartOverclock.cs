/*
 * Shows the overclock count as level minus maxLevel (level 7, max 5 shows "2"), and a child shows
 * "/" plus CharacterStats.maxOverclock for the saved overclock level.
 */
using UnityEngine;

public class ShopItemPartOverclock : ShopItemPart {
	tk2dTextMesh tm;
	tk2dTextMesh tm2;
	void Awake() {
		tm = GetComponent<tk2dTextMesh>();
		tm2 = transform.GetChild(0).GetComponent<tk2dTextMesh>();
	}

	public override void UpdateMe() {
		base.UpdateMe();
		var curLevel = item.level - item.maxLevel;
		tm.text = curLevel.ToString();
		tm2.text = "/" + CharacterStats.maxOverclock ((int)SaveObject.Get<Progress> ().overclockLevel);
	}
}
