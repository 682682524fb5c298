/*
 * Base for entry widgets: Start calls the virtual OnUpdate once, and subclasses fill that in.
 */
using UnityEngine;

public class ShowFacebook : MonoBehaviour {
	void Start () {
		OnUpdate ();
	}
	public virtual void OnUpdate () {
		
	}
}
