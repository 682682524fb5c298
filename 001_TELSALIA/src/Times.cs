/*
 * A data-only component for timer and sale state, with no methods. adBias and cwBias start at 1
 * and flashSold starts as an empty list. The chest, pinata and double-money fields use the
 * ObscuredFloat and ObscuredBool types.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Times : MonoBehaviour {
	public int now;
	public float adBias = 1f;
	public float cwBias = 1f;
	public float adTime;
	public float cwTime;

	public	float  				lastChestUpdate;
	public	float 				lastDoubleMoneyUpdate;
	public	ObscuredFloat  		doubleMoneyTimeLeft;
	public 	ObscuredFloat  		lastChestOpened;
	public 	ObscuredFloat  		lastPinataTick;
	
	public float 				nextSale;
	public float				lastNextSaleUpdate;
	
	public float 				saleFinish;
	public float				lastSaleFinishUpdate;
	public bool					inSale;
	
	public float 				lastTotalTimeUpdate;
	public float				addedTime;
	
	public ObscuredBool			pinataReady;
	public List<string>			flashSold = new List<string>();
}
