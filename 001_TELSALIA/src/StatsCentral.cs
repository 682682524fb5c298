/*
 * Forwards a stat name and value to KongregateGameObject.instance.SubmitStat; the name-only
 * overload submits 1.
 */
using UnityEngine;

public class StatsCentral {

	public static void SubmitStat(string stat) {
		KongregateGameObject.instance.SubmitStat(stat, 1L);
	}

	public static void SubmitStat(string stat, int value) {
		KongregateGameObject.instance.SubmitStat(stat, value);
	}
	
	public static void SubmitStat(string stat, long value) {
		KongregateGameObject.instance.SubmitStat(stat, value);
	}
}
