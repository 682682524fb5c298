/*
 * Each frame, calls a bool method on UI.FPI, found by name through reflection, and shows or hides
 * a target to match, inverted when negative is set. It touches the target only when the result
 * changes, except during the first 0.1 seconds after enabling, when it applies the result every
 * frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;

public class ShowOnlyIfConstant : MonoBehaviour {

	private UnityEngine.Object fpi;
	protected MethodInfo SF;
	public string function;
	public bool negative;
	public GameObject toShow;
	private bool wasActive;
	private bool checkAnyways;
	
	void Awake() {
		// Matches the value a true result produces.
		wasActive = !negative;

		fpi = UI.FPI;
		SF = fpi.GetType().GetMethod(function);
		if (toShow == null) {
			toShow = transform.GetChild (0).gameObject;
		}
	}
	
	void OnEnable() {
		checkAnyways = true;
		StartCoroutine (CheckAnywaysFalse());
	}

	IEnumerator CheckAnywaysFalse() {
		yield return new WaitForSeconds (0.1f);
		checkAnyways = false;
	}
	
	void Update() {
		bool newBool = (!((bool)SF.Invoke(fpi,null) == negative));
		if (newBool != wasActive || checkAnyways) {
			toShow.SetActive (newBool);
			wasActive = newBool;
		}
	}

	
}
