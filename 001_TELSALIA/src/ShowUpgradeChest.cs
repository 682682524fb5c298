/*
 * Below the last chest level (keysForChest.Length - 1), shows the button and lets it be pressed
 * only when FPI.inst.ChestCanBeUpgraded is true, with the "shader" renderer covering it otherwise.
 * At the last level the button and shader are hidden. The check reruns on enable and on
 * "updateUpgradeChest".
 */
using UnityEngine;

public class ShowUpgradeChest : MonoBehaviour {

	Renderer myGO;
	Vector3 origPos;
	UIButton bt;
	
	void Awake()
	{
		myGO = transform.FindChild("shader").GetComponent<Renderer>();
		origPos = myGO.transform.localPosition;
		Master.caller.Listen("updateUpgradeChest",OnEnable);
		bt = GetComponentInChildren<UIButton>();
	}
	
	void OnEnable() {
		if(SaveObject.Get<Progress>().chestLevel<ShopStats.keysForChest.Length-1) {
			myGO.enabled = !FPI.inst.ChestCanBeUpgraded();
			bt.available = !myGO.enabled;
			bt.gameObject.SetActive(true);
		} else {
			bt.gameObject.SetActive(false);
			myGO.enabled = false;
		}
	}
}
