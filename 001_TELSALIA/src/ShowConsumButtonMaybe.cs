/*
 * On each enable, the first child stays at its original spot when consumables are available;
 * otherwise it is offset by (-500, -10000, -10000).
 */
using UnityEngine;

public class ShowConsumButtonMaybe : MonoBehaviour {

	GameObject myGO;
	Vector3 origPos;
	void Awake()
	{
		myGO = transform.GetChild(0).gameObject;
		origPos = myGO.transform.localPosition;
	}
	void OnEnable() {
		myGO.transform.localPosition =  (SaveObject.Get<Progress>().consumablesAvailable)?origPos:origPos+new Vector3(-500,-10000,-10000);
	}
}
