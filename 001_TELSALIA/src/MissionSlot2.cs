/*
 * One mission slot: its current mission and a Caller created on first use.
 */
using UnityEngine;

public class MissionSlot2 {
	private Caller _caller;
	public Mission2 mission;

	public Caller caller {
		get {
			if(_caller == null)
				_caller = new Caller();
			return _caller;
		}
	}
}
