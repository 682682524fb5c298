/*
 * A component that only holds values: counters, totals and flags, several stored in CodeStage
 * obscured types that keep them masked in memory.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class KongStats : MonoBehaviour {
	public ObscuredBool bc;
	public ObscuredBool bg;
	public ObscuredBool na;
	public ObscuredBool sp;
	public ObscuredInt nP;
	public ObscuredInt nSP;
	public long spent;
	public long earn;
	public long earn2;
	public int version;
	public int earn3;
	public bool wantCloud = false;
	public ObscuredBool dc;
	public ObscuredInt pb;
	public ObscuredBool LoggedInFacebook;
}
