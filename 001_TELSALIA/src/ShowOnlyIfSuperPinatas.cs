/*
 * Keeps the object active only when KongStats.sp equals isPositive, rechecking on enable and on
 * "SuperPinataStateChanged". A BuyWithMoneyButton on the same object also gets SetDisappear(true)
 * when hidden and SetDisappear(false) when shown.
 */
using UnityEngine;

public class ShowOnlyIfSuperPinatas : MonoBehaviour {

	public bool isPositive;
	BuyWithMoneyButton myBuy;
	void Awake()
	{
		Master.caller.Listen("SuperPinataStateChanged", OnSuper);
		myBuy = GetComponent<BuyWithMoneyButton>();
	}
	void OnSuper() {
		OnEnable();
	}
	void OnEnable() {
		if(myBuy==null) {
			gameObject.SetActive(SaveObject.Get<KongStats>().sp==isPositive);
		}
		else {
			if(SaveObject.Get<KongStats>().sp!=isPositive) {
				gameObject.SetActive(false);
				myBuy.SetDisappear(true);
			}
			else
			{
				gameObject.SetActive(true);
				myBuy.SetDisappear(false);
			}
		}
	}
}
