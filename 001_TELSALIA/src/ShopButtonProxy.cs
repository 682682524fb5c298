/*
 * Displays one shop slot as a button that mirrors whichever ShopItem in the current shop section
 * has the same shopSlot. On a section-change message it unlinks the old item's myProxy, binds the
 * matching item and links it back. It then either refreshes at once or stores UpdateToNewProxy in
 * flipAction and asks FPI.inst.CardFlip to flip the card. UpdateToNewProxy copies sprites, badges,
 * lock state and gauges from the item, or hides everything when no item matches. The transitting
 * flag blocks OnUpdateMyProxy until that refresh runs, and updatingGauge blocks updateGauge while
 * the overclock bar tweens.
 */
using UnityEngine;
using DG.Tweening;

public class ShopButtonProxy : UIButton {
	public int shopSlot;
	ShopItem toProxy;
	tk2dSprite buttonSprite;
	tk2dSprite mainSprite;
	Renderer highlightSprite;
	GameObject canBuySprite;
	bool transitting;
	public tk2dSprite gauge;
	public tk2dSlicedSprite gaugeInside;
	System.Action flipAction;

	GameObject newSprite;
	Renderer shadow;

	Renderer locked;

	public bool instantMe;
	GameObject discountSprite;
	tk2dSlicedSprite gaugeInside2;
	private bool updatingGauge;

	/// <summary>
	/// Looks up parts by fixed child names. A missing "lock" child or sibling "shadow" is
	/// tolerated, but any other missing child makes FindChild return null and the lookup throws.
	/// </summary>
	protected override void Awake2 () {
		base.Awake2();
		Master.caller.Listen ("changedShopSection", OnChangedShopSection);
		Master.caller.Listen ("changedShopSectionImmediate", OnChangedShopSectionImmediate);
		Master.caller.Listen ("ResetOnNewRift2", OnResetOnNewRift);
		buttonSprite = GetComponent<tk2dSprite> ();
		mainSprite = transform.FindChild("graph").GetComponent<tk2dSprite>();
		if(mainSprite.transform.FindChild("lock")!=null)
			locked = mainSprite.transform.FindChild("lock").GetComponent<Renderer>();
		highlightSprite = transform.FindChild("highlight").GetComponent<Renderer>();
		gauge = transform.FindChild("gauge").GetComponent<tk2dSprite>();
		gaugeInside = transform.FindChild("gauge/gaugeInside").GetComponent<tk2dSlicedSprite>();
		gaugeInside2 = transform.FindChild("gauge/gaugeInside+").GetComponent<tk2dSlicedSprite>();
		highlightSprite.enabled = false;
		canBuySprite = transform.FindChild("buyable").gameObject;
		discountSprite = transform.FindChild("discount").gameObject;
		if (transform.parent.FindChild ("shadow")) {
			shadow = transform.parent.FindChild ("shadow").GetComponent<Renderer>();
			// The shadow is moved up to the grandparent and told to follow this transform, so it
			// is no longer a sibling of the button.
			shadow.transform.parent = transform.parent.parent;
			shadow.GetComponent<CardShadow>().toFollow = transform;
		}

		newSprite = transform.FindChild ("new").gameObject;
		newSprite.SetActive (false);
		canBuySprite.SetActive(false);
		discountSprite.SetActive(false);
		// Fixed local depths layer the parts: highlight -0.1, main graphic and gauge -20, discount
		// -39, buyable and new badges -40.
		placeZ(highlightSprite.transform, -0.1f);
		placeZ(mainSprite.transform, -20f);
		placeZ(canBuySprite.transform, -40f);
		placeZ(discountSprite.transform, -39f);
		placeZ(gauge.transform, -20f);
		placeZ(newSprite.transform, -40f);
	}

	/// <summary>
	/// Animates the overclock bar to its 10.5 minimum width over one second. updatingGauge makes
	/// updateGauge return early until the tween completes, and then the real width is applied.
	/// </summary>
	void OnResetOnNewRift() {
		if (toProxy != null && toProxy.overclockLevel > 0) {
			updatingGauge = true;
			DG.Tweening.DOTween.To (() => {
				return gaugeInside2.dimensions;
			}, x => {
				gaugeInside2.dimensions = x;
			}, new Vector2 (10.5f, 10.5f), 1f).SetEase (Ease.Linear).OnComplete(delegate {
				updatingGauge = false;
				updateGauge();
			});
		}
	}

	void OnChangedShopSectionImmediate() {
		transitting = true;
		var kids = FPI.currentSection.GetComponentsInChildren<ShopItem>();
		int i = kids.Length;
		// Unlinks the previous item so it no longer points back at this button.
		if(toProxy!=null)
			toProxy.myProxy = null;
		toProxy = null;
		// Scans backwards, so when several items share the slot the one with the lowest index is
		// bound last and wins.
		while(i-->0) {
			if(kids[i].shopSlot==shopSlot) {
				toProxy = kids[i];
			}
		}
		if(toProxy!=null)
			toProxy.myProxy = this;
		// The button is only available when some item matched the slot.
		available = toProxy!=null;
		int delay = (int)((transform.position.x + 700 - transform.position.y) * 0.02f);
		UpdateToNewProxy();
	}
	public void placeZ(Transform toPlace, float z)
	{
		Vector3 v = toPlace.transform.localPosition;
		v.z = z;
		toPlace.transform.localPosition = v;
	}
	void OnUpdateProxies() {
	}

	void OnChangedShopSection() {
		transitting = true;
		var kids = FPI.currentSection.GetComponentsInChildren<ShopItem>();
		int i = kids.Length;
		if(toProxy!=null)
			toProxy.myProxy = null;
		toProxy = null;
		while(i-->0) {
			if(kids[i].shopSlot==shopSlot) {
				toProxy = kids[i];
			}
		}
		if(toProxy!=null)
			toProxy.myProxy = this;
		available = toProxy!=null;
		flipAction = UpdateToNewProxy;
		// Staggers flips by position. At (100, 300), for example, (100 + 700 - 300) * 0.02 gives a
		// delay of 10, so buttons further right or lower wait longer.
		int delay = (int)((transform.position.x + 700 - transform.position.y) * 0.02f);
		// Buttons right of x 200 refresh immediately with no flip.
		if(transform.position.x>200){
			UpdateToNewProxy();
		}else PuppetMaster.WaitToDo(
			() => { FPI.inst.CardFlip(this); }, delay);
	}
	public void UpdateToNewProxy() {
		transitting = false;
		if(toProxy==null) {
			buttonSprite.GetComponent<Renderer>().enabled = false;
			mainSprite.GetComponent<Renderer>().enabled = false;
			canBuySprite.SetActive(false);
			discountSprite.SetActive(false);
			newSprite.SetActive(false);
			highlightSprite.enabled = false;
			gauge.gameObject.SetActive(false);
			if(locked) locked.enabled = false;
			if(shadow) shadow.enabled = false;
		}
		else  {
			buttonSprite.GetComponent<Renderer>().enabled = true;
			mainSprite.GetComponent<Renderer>().enabled = true;
			buttonSprite.SetSprite(toProxy.buttonSpr.CurrentSprite.name);
			mainSprite.SetSprite(toProxy.mainSpr.CurrentSprite.name);
			canBuySprite.SetActive(toProxy.canBeBought);
			discountSprite.SetActive(toProxy.discount>0);
			newSprite.SetActive(toProxy.isNew);
			gauge.gameObject.SetActive(true);
			if(locked) locked.enabled = !toProxy.isAvailable;
			// The gauge background colour follows the colour word in the button sprite name. If no
			// colour word is found, the previous background is kept.
			if(toProxy.buttonSpr.CurrentSprite.name.Contains("blue"))
				gauge.SetSprite("ui_card_levelbar_bg_blue");
			else if(toProxy.buttonSpr.CurrentSprite.name.Contains("green"))
				gauge.SetSprite("ui_card_levelbar_bg_green");
			else if(toProxy.buttonSpr.CurrentSprite.name.Contains("pink"))
				gauge.SetSprite("ui_card_levelbar_bg_pink");
			else if(toProxy.buttonSpr.CurrentSprite.name.Contains("orange"))
				gauge.SetSprite("ui_card_levelbar_bg_orange");
			// The highlight is only switched on here, never off.
			if(toProxy.selected)
			{
				highlightSprite.enabled = true;
				GroupSelectMe(true);
			}
			updateGauge();
			if(shadow){
				shadow.enabled = true;
				shadow.transform.rotation = transform.rotation;
			}
		}
		instantMe = false;
	}

	/// <summary>
	/// Expects toProxy to be bound. Level width is level / maxLevel * 85, clamped to 10..85, so
	/// level 3 of 6 gives 42.5. Overclock width is oc / (Progress.overclockLevel + 1) * 85.5,
	/// clamped to 10..85.5, so 1 with overclockLevel 1 gives 42.75.
	/// </summary>
	void updateGauge(){
		if (updatingGauge) {
			return;
		}
		if (toProxy.level > 0) {
			gaugeInside.gameObject.SetActive (true);
			gaugeInside.dimensions = new Vector2 (
				Mathf.Clamp ((float)((int)toProxy.level) / ((float)toProxy.maxLevel) * 85, 10, 85),
				10);
		} else {
			gaugeInside.gameObject.SetActive (false);
		}
		int oc = toProxy.overclockLevel;
		if (oc > 0) {
			gaugeInside2.gameObject.SetActive (true);
			gaugeInside2.dimensions = new Vector2 (
				Mathf.Clamp ((float)((int)oc) / ((float)(SaveObject.Get<Progress>().overclockLevel+1)) * 85.5f, 10,85.5f),
				10.5f);
		} else {
			gaugeInside2.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Runs the queued action once and clears it, so a later flip does not repeat it.
	/// </summary>
	void FlipTransition() {
		if(flipAction!=null){
			flipAction();
			flipAction = null;
		}
	}

	/// <summary>
	/// With no bound item the selection is ignored. Otherwise, after base selection, the item is
	/// shown in FPI.shopItemExtension.
	/// </summary>
	protected override void CleanSelect(bool instant) {
		if(toProxy) {
			if(!toProxy.myButton.available) return; //don't allow locked buttons to be selected, or have their pad popped up
			base.CleanSelect(instant);
			FPI.shopItemExtension.showItem(toProxy);
		}
	}

	void OnSelect(bool instant) {
		if(instant) highlightSprite.enabled = true;
		else {
			// A non-instant select defers the highlight until the flip calls FlipTransition.
			flipAction = delegate { highlightSprite.enabled = true;};
			FPI.inst.CardFlip(this);
		}

		// Clears the new flag in the saved Progress and on the item. The "shopUpdated" broadcast
		// makes ShopNotification re-evaluate its badge.
		if(toProxy.isNew) {
			toProxy.newInfo.SetValue(SaveObject.Get<Progress>(), false);
			toProxy.isNew = false;
			Master.caller.Call("shopUpdated");
			newSprite.SetActive(false);
		}
	}

	void OnUnSelect(bool instant) {
		highlightSprite.enabled = false;
	}

	internal void OnUpdateMyProxy() {
		// Skipped mid-transition, so the badges do not change before the flip refresh shows the
		// new item.
		if(!transitting) {
			canBuySprite.SetActive(toProxy.canBeBought);
			discountSprite.SetActive(toProxy.discount>0);
			updateGauge();
		}
	}
}
