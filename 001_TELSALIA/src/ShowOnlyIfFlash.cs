/*
 * On enable, shows the first child only when a non-empty current sale exists and wasInSale is set,
 * and "NoMoreSale" hides it. With isOnlyNoMoreSale, only the hide applies.
 */
using UnityEngine;

public class ShowOnlyIfFlash : MonoBehaviour {

	GameObject go;
	public bool isOnlyNoMoreSale;
	void Awake()
	{
		go = transform.GetChild(0).gameObject;
		Master.caller.Listen("NoMoreSale", onNoMoreSale);
	}
	
	void onNoMoreSale()
	{
		if(!go) return;
		go.SetActive(false);
	}

	void OnEnable()
	{
		if(isOnlyNoMoreSale) return;
		go.SetActive(!string.IsNullOrEmpty(SaveObject.Get<Progress>().currentSale) && SaveObject.Get<Progress>().wasInSale);
	}

}
