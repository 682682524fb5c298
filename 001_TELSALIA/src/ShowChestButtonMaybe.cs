/*
 * On each enable, the first child stays at its original spot when chestLevel is above zero;
 * otherwise it is pushed 10000 units away on every axis.
 */
using UnityEngine;

public class ShowChestButtonMaybe : MonoBehaviour {

	GameObject myGO;
	Vector3 origPos;
	void Awake()
	{
		myGO = transform.GetChild(0).gameObject;
		origPos = myGO.transform.localPosition;
	}
	void OnEnable() {
		myGO.transform.localPosition =  (SaveObject.Get<Progress>().chestLevel>0)?origPos:origPos+new Vector3(-10000,-10000,-10000);
	}
}
