/*
 * Unity component whose `update` hook does nothing unless overridden; it also has a
 * progress-display flag.
 */
using UnityEngine;


public class MissionDisplayPart2 : MonoBehaviour {
	public bool isProgressDisplay;

	public MissionDisplayPart2 ()
	{
	}

	public virtual void update(Mission2 mission2, bool updateProgress){}
}
