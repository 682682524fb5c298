/*
 * When enabled, shows or hides a target object once, after a zero-delay wait, using a bool method
 * on UI.FPI that Awake finds by name through reflection.
 */
using UnityEngine;
using System;
using System.Reflection;

public class ShowOnlyIf : MonoBehaviour {

	private UnityEngine.Object fpi;
	protected MethodInfo SF;
	public string function;
	public bool negative;
	public GameObject toShow;

	void Awake() {
		fpi = UI.FPI;
		SF = fpi.GetType().GetMethod(function);
		if (toShow == null) {
			toShow = transform.GetChild (0).gameObject;
		}
	}

	void OnEnable() {

		PuppetMaster.WaitToDo (() => { 
			// The target is shown when the result differs from negative.
			toShow.SetActive(!((bool)SF.Invoke(fpi,null) == negative));
		}, 0);
	}

}
