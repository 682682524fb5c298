/*
 * Each frame shows the double-money time left, truncated to an int and formatted by UI.Timify,
 * while it is positive and doubleMoney is on; otherwise the text is blank.
 */
using UnityEngine;

public class ShowDoubleMoneyTimeLeft : MonoBehaviour {

	tk2dTextMesh text;
	void Awake()
	{
		text = GetComponent<tk2dTextMesh>();
	}

	void Update () {
		int t =(int)SaveObject.Get<Times>().doubleMoneyTimeLeft;
		if(t>0 && GameMaster.playerStats.doubleMoney) {
			text.text = UI.Timify(t);
		}
		else
			text.text = string.Empty;
	}
}
