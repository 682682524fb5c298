/*
 * Adds a component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class ShopCoreAnchor : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
