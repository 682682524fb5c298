/*
 * On enable, shows the price for "t05_doublechest". It uses the item's myBuyFlash key while that
 * item is the current sale and myBuy otherwise, and shows "??" when no such price exists.
 */
using UnityEngine;

public class ShowChestPrice : MonoBehaviour {


	void OnEnable() {
		if(KongregateGameObject.instance.prices.ContainsKey("t05_doublechest"))
		{
			if(SaveObject.Get<Progress>().currentSale=="t05_doublechest")
				GetComponent<tk2dTextMesh>().text = KongregateGameObject.instance.prices[BuyWithMoneyButton.buyWithMoneyItems["t05_doublechest"].myBuyFlash].ToString();
			else
				GetComponent<tk2dTextMesh>().text = KongregateGameObject.instance.prices[BuyWithMoneyButton.buyWithMoneyItems["t05_doublechest"].myBuy].ToString();
		}
		else
		{
			GetComponent<tk2dTextMesh>().text = "??";
		}
	}
}
