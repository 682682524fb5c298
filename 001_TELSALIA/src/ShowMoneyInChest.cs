/*
 * Each frame shows goldsInChest times mult, rounded to the nearest integer and formatted by
 * UI.spacify.
 */
using UnityEngine;

public class ShowMoneyInChest : MonoBehaviour {

	tk2dTextMesh text;
	public float mult;
	void Awake()
	{
		text = GetComponent<tk2dTextMesh>();
	}

	void Update () {
		text.text = UI.spacify(Mathf.RoundToInt(SaveObject.Get<Progress>().goldsInChest*mult));
	}
}
