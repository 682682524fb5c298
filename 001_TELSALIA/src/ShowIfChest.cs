/*
 * Shows itself and myGauge and hides "bt_getSecondChest" when KongStats.bc is set, and does the
 * reverse otherwise. The check runs on enable and on "UpdateHasDoubleChestStatus".
 */
using UnityEngine;

public class ShowIfChest : MonoBehaviour {
	public Transform myGauge;
	void Awake()
	{
		Master.caller.Listen("UpdateHasDoubleChestStatus", CheckIfHasChest);
	}
	void OnEnable() {
		CheckIfHasChest();
	}
	void CheckIfHasChest()
	{
		if(!SaveObject.Get<KongStats>().bc)
		{
			// Once this object is inactive, OnEnable stops running, but the message listener from
			// Awake can still reactivate it.
			gameObject.SetActive(false);
			myGauge.gameObject.SetActive(false);
			UI.Get("bt_getSecondChest",true).gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(true);
			myGauge.gameObject.SetActive(true);
			UI.Get("bt_getSecondChest",true).gameObject.SetActive(false);
		}
	}
}
