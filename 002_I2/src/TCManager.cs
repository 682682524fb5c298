/*
 * Calls TCPlugin.Init once, when this component's Start runs.
 */
using UnityEngine;

public class TCManager : MonoBehaviour {
	private void Start () {
		TCPlugin.Init();
	}
}
