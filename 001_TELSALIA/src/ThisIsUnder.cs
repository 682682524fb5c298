/*
 * On Start, stores the material of the child named display in GameHelper.instance.groundMaterial.
 */
using UnityEngine;

public class ThisIsUnder : MonoBehaviour {

	void Start () {
		GameHelper.instance.groundMaterial = transform.FindChild("display").GetComponent<MeshRenderer>().material;
	
	}

}
