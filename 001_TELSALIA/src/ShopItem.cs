/*
 * Drives shop entries. Each ShopItem reads its level and availability from Progress fields named
 * by its string settings through reflection, prices itself from a cost table, and pushes that
 * state to its ShopItemPart children, which draw the title, description, price, level, discount
 * and icon. Items talk to the rest of the game through Master.caller message names: they answer
 * queries such as checkCanBeBought and getAvailableDiscounts, and they refresh on shopUpdated.
 * Buying raises the level in Progress, takes a popTart or golds, clears the item's discounts and
 * broadcasts shopUpdated so listeners such as ShopItemExtension and ShopMoneyField redraw. Awake
 * must run before UpdateMe because it resolves the reflected fields, the cost table and the
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using BB3.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One shop entry in the scene. Its serialized strings name static ShopStats and Progress fields,
/// which are resolved in Awake.
/// </summary>
public class ShopItem : MonoBehaviour {
	public int shopSlot;
	/// <summary>
	/// Name of the Progress field holding this item's level. It is also the key into
	/// Progress.discounts and the name of an Echo channel that returns this item.
	/// </summary>
	public string stat;
	/// <summary>
	/// Name of a static long[] field on ShopStats. When set, its value replaces the serialized
	/// costs array in Awake.
	/// </summary>
	public string costLookup;
	/// <summary>
	/// Name of a bool Progress field that gates availability, and with New appended, of the field
	/// holding the new flag. When empty, isAvailable stays at its initial true.
	/// </summary>
	public string availableVariable;

	[SerializeField]
	string[] title;
	[SerializeField]
	string[] description;
	[SerializeField]
	string unavailableDescription;
	[SerializeField]
	long[] costs;
	[NonSerialized]
	public string spriteDefinition;
	public FieldInfo availableInfo;
	public FieldInfo newInfo;
	FieldInfo levelInfo;
	[NonSerialized]
	public ObscuredInt level;
	[NonSerialized]
	public long cost;
	ShopItemPart[] childs;
	public bool consumable;
	[NonSerialized]
	public bool isAvailable = true;
	Progress prog;
	public UIButton myButton;
	GameObject buyable;
	public tk2dSprite buttonSpr, mainSpr;
	public ShopButtonProxy myProxy;
	public bool selected;
	public bool isNew;
	GameObject newC;
	public ProxyForMoneyShop myProxy2;
	/// <summary>
	/// A value of -1 marks a non-opponent item. Otherwise Buy compares it with curOpponent and
	/// newOpponent.
	/// </summary>
	public int opponentNum = -1;
	/// <summary>
	/// Unlocked sprite name captured in Awake. The locked look is this name with _locked appended.
	/// </summary>
	string baseSpriteDefinition;
	public bool overclockable;
	/// <summary>
	/// Children are initialized before the first UpdateMe because updateFields calls their
	/// UpdateMe, which reads their item.
	/// </summary>
	protected virtual void Awake() {

		if (!string.IsNullOrEmpty(costLookup)) {
			costs = (long[])typeof(ShopStats).GetField(costLookup).GetValue(null);
		}
		myButton = GetComponent<UIButton>();
		prog = SaveObject.Get<Progress>();

		Master.caller.Listen("SaveUpdated", UpdateLinkToSaveObject);
		Master.caller.Listen("shopUpdated", UpdateMe);
		Master.caller.Listen("shopUpdatedFromTuto", () => { UpdateMe(true); });
		Master.caller.ListenEcho("checkCanBeBought", canBeBoughtCallback);
		// Per-parent channels let one shop page be queried on its own. The New variant reports
		// isNew after rereading it.
		Master.caller.ListenEcho("checkCanBeBought" + transform.parent.name, canBeBoughtCallback);
		Master.caller.ListenEcho("checkCanBeBought" + transform.parent.name + "New", isNewCalback);
		Master.caller.ListenEcho<ShopItem>("getAvailableDiscounts", canBeDiscountedCallback);
		// A prize card shows the item of its consumable by stat name (PinataCard.ShowConsumable).
		Master.caller.ListenEcho<ShopItem>(stat, () => this);
		Master.caller.ListenEcho<Vector2>("checkBoughtAdvancement", OnCheckBought);
		Master.caller.Listen("ResetOnNewRift", ResetOverclocks);
		Master.caller.ListenEcho("MustResetOverclock", MustIReset);
		// If stat names no Progress field this is null, and the read in UpdateMe falls into its
		// catch and logs.
		levelInfo = typeof(Progress).GetField(stat);
		buyable = transform.FindChild("buyable").gameObject;
		if (!string.IsNullOrEmpty(availableVariable)) {
			availableInfo = typeof(Progress).GetField(availableVariable);
			newInfo = typeof(Progress).GetField(availableVariable + "New");
		}
		childs = GetComponentsInChildren<ShopItemPart>();
		baseSpriteDefinition = spriteDefinition = transform.FindChild("graph").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
		for (int i = childs.Length; i-- > 0; ) {
			childs[i].Initialize(this);
		}
		buttonSpr = GetComponent<tk2dSprite>();
		try {
			mainSpr = transform.FindChild("graph").GetComponent<tk2dSprite>();
		} catch { }
		UpdateMe();
	}
	/// <summary>
	/// On a new rift, non-consumables drop their overclock levels. For example, level 7 with 5
	/// costs becomes 5 and is written back to Progress, and the shared overclockPrice counter
	/// returns to zero.
	/// </summary>
	void ResetOverclocks() {
		if (consumable) {
			return;
		}
		level = Mathf.Min(level, costs.Length);

		levelInfo.SetValue(SaveObject.Get<Progress>(), level);

		SaveObject.Get<Progress>().overclockPrice = 0;
	}
	/// <summary>
	/// True while the level is past the normal table, that is, while it holds overclock levels.
	/// </summary>
	bool MustIReset() {
		if (consumable) {
			return false;
		}
		return level > costs.Length;
	}
	/// <summary>
	/// Returns the level read fresh from Progress paired with the normal max. Consumables, and the
	/// four listed stats while unavailable, return (0,0).
	/// </summary>
	Vector2 OnCheckBought() {
		if (consumable) {
			return new Vector2(0, 0);
		}
		if (!isAvailable) {
			if (stat == "aerodynamics" || stat == "stompInDoor" || stat == "opponent6" || stat=="gummyBoost") {
				return new Vector2(0, 0);
			}
		}
		return new Vector2((int)(ObscuredInt)levelInfo.GetValue(prog), maxLevel);
	}
	bool isNewCalback() {
		checkIfNew();
		return isNew;
	}
	void UpdateLinkToSaveObject() {
		prog = SaveObject.Get<Progress>();
		UpdateMe(true);
	}
	public virtual void UpdateMe() {
		UpdateMe(false);
	}
	/// <summary>
	/// Inactive items skip the refresh unless everybody is true, as on save reloads and the
	/// tutorial broadcast.
	/// </summary>
	public virtual void UpdateMe(bool everybody) {
		if (!gameObject.activeInHierarchy && !everybody) {
			return;
		}
		try {
			// If this fails, level keeps its previous value and only an error is logged.
			level = (ObscuredInt)levelInfo.GetValue(prog);
		} catch {
			Debug.LogError(stat + " not converted");
		}
		checkIfAvailable();
		checkIfNew();

		// At the absolute cap the last table entry is shown. Below it, consumables use costs[0].
		// At normal max with overclock room the price comes from ShopStats.overclockCosts on the
		// shared overclockPrice. Otherwise the price is costs[level], so level 2 reads costs[2].
		if (isMaxMaxLevel) {
			cost = costs[costs.Length - 1];
			MaxLevel();
		}
		else {
			if (consumable) {
				cost = costs[0];
			}
			else if (isMaxLevel) {
				cost = ShopStats.overclockCosts(SaveObject.Get<Progress>().overclockPrice);
			}
			else {
				cost = costs[level];
			}

			if (!hasEnoughMoney) {
				NotEnoughMoney();
			}
			else {
				Available();
			}
		}
		if (isAvailable) {
			spriteDefinition = baseSpriteDefinition;
		}
		else {
			// Falls back to the base sprite when the collection has no _locked variant, which
			// gives id -1.
			spriteDefinition = baseSpriteDefinition + "_locked";
			if (transform.FindChild("graph").GetComponent<tk2dSprite>().Collection.GetSpriteIdByName(spriteDefinition) == -1) {
				spriteDefinition = baseSpriteDefinition;
			}
		}
		transform.FindChild("graph").GetComponent<tk2dSprite>().SetSprite(spriteDefinition);
		updateFields();
		if (myProxy != null) {
			myProxy.OnUpdateMyProxy();
		}

		// The buyable marker follows canBeBoughtCallback, which is false for consumables.
		buyable.SetActive(canBeBoughtCallback());
	}
	/// <summary>
	/// Reads the New flag when availableVariable supplied one. Otherwise isNew is not reassigned.
	/// </summary>
	void checkIfNew() {
		if (newInfo != null) {
			isNew = (bool)newInfo.GetValue(SaveObject.Get<Progress>());
			if (isNew) {
				makeNew();
			}
			else {
				makeUnNew();
			}
		}
		else {
			makeUnNew();
		}
	}
	void makeUnNew() {


	}
	void makeNew() {

	}
	void checkIfAvailable() {
		if (!string.IsNullOrEmpty(availableVariable)) {
			bool old = isAvailable;
			isAvailable = (bool)availableInfo.GetValue(SaveObject.Get<Progress>());
			if (old != isAvailable) {
				if (isAvailable) {
					makeAvailable();
				}
				else {
					makeUnavailable();
				}
			}
		}
	}
	void makeUnavailable() {
		// A locked item's button is drawn at 30% alpha. makeAvailable restores full alpha.
		myButton.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.3f);
	}
	void makeAvailable() {
		myButton.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1);
	}
	/// <summary>
	/// Discounted price is cost × (1 − discount), rounded. For example, cost 1000 with discount
	/// 0.28 gives 720. A zero discount returns cost as is, without going through the int rounding.
	/// </summary>
	public long neededMoney {
		get {
			float tmpDiscount = discount;
			if(tmpDiscount == 0) {
				return cost;
			}
			return Mathf.RoundToInt(cost * (1 - Mathf.Max(0, tmpDiscount)));
		}
	}
	public long fullPrice {
		get {
			return cost;
		}
	}
	/// <summary>
	/// Discounts stack by multiplication. The remaining fraction is the product of each (1 − d),
	/// rounded to two decimals, and the result is 1 minus that. For example, 0.2 and 0.1 leave 0.8
	/// × 0.9 = 0.72, so 0.28 off. No save or no entry for stat gives 0.
	/// </summary>
	public float discount {
		get {
			if(prog == null) {return 0f;}
			if(!prog.discounts.ContainsKey(stat)) {
				return 0f;
			}
			if(prog.discounts.Count == 0) { return 0; }
			float total = 1;
			List<float> currentDiscounts = prog.discounts[stat];
			for(int i = currentDiscounts.Count; i-- > 0; ) {
				total *= (1f - currentDiscounts[i]);
			}
			total = Mathf.Round(total * 100) / 100;
			return 1f - total;
		}
	}
	/// <summary>
	/// Returns the live list stored in Progress when it exists, and a fresh empty list otherwise,
	/// so additions to that empty list never reach the save.
	/// </summary>
	public List<float> discounts {
		get {
			if(!prog.discounts.ContainsKey(stat)) {
				return new List<float>();
			}
			return prog.discounts[stat];
		}
	}
	void updateFields() {
		for (int i = (childs.Length); i-- > 0; ) {
			childs[i].UpdateMe();
		}
	}
	/// <summary>
	/// Availability and sprite are applied immediately. The full UpdateMe is handed to
	/// PuppetMaster.WaitToDo with a delay of 0.
	/// </summary>
	protected virtual void OnEnable() {
		checkIfAvailable();
		if (isAvailable) {
			spriteDefinition = baseSpriteDefinition;
		}
		else {
			spriteDefinition = baseSpriteDefinition + "_locked";
			if (transform.FindChild("graph").GetComponent<tk2dSprite>().Collection.GetSpriteIdByName(spriteDefinition) == -1) {
				spriteDefinition = baseSpriteDefinition;
			}
		}
		transform.FindChild("graph").GetComponent<tk2dSprite>().SetSprite(spriteDefinition);
		if (myProxy != null) {
			myProxy.UpdateToNewProxy();
		}
		if (!string.IsNullOrEmpty(spriteDefinition)) {
			PuppetMaster.WaitToDo(UpdateMe, 0);
		}
	}
	void NotEnoughMoney() {
	}
	/// <summary>
	/// Consumables are paid with popTarts, so any positive count is enough. Other items compare the
	/// discounted price with golds.
	/// </summary>
	public bool hasEnoughMoney {
		get {
			if (consumable) {
				if (SaveObject.Get<Progress>().popTarts > 0) {
					return true;
				}
				return false;
			}
			return neededMoney <= SaveObject.Get<Progress>().golds;
		}
	}
	/// <summary>
	/// Normal levels end at costs.Length. Consumables cap at 99.
	/// </summary>
	public bool isMaxLevel {
		get {
			if (consumable) {
				return level >= 99;
			}
			return level >= costs.Length;
		}
	}
	/// <summary>
	/// Absolute cap including overclock: costs.Length plus
	/// CharacterStats.maxOverclock(overclockLevel) when canOverclock holds. Because canOverclock
	/// requires isMaxLevel, that extra room only appears once level reaches costs.Length.
	/// </summary>
	public bool isMaxMaxLevel {
		get {
			if (consumable) {
				return level >= 99;
			}
			if (level < costs.Length) {
				return false;
			}
			if (!canOverclock) {
				return level >= costs.Length;
			}
			return level >= (costs.Length + CharacterStats.maxOverclock(SaveObject.Get<Progress>().overclockLevel));
		}
	}
	public int maxLevel {
		get {
			return costs.Length;
		}
	}
	public void Available() {
	}
	public void MaxLevel() {
		
	}
	/// <summary>
	/// Asks every item's canBeBoughtCallback through the checkCanBeBought channel.
	/// </summary>
	public static bool somethingCanBeBought {
		get {
			return Master.caller.Echo("checkCanBeBought");
		}
	}
	/// <summary>
	/// During the first-opponent tutorial only opponent2 is buyable, whatever the money. Otherwise
	/// the item needs money, room below the absolute cap and availability.
	/// </summary>
	public bool canBeBought {
		get {
			if (FPI.inst.firstOpponentTuto) {
				return (stat == "opponent2");
			}
			return hasEnoughMoney && !isMaxMaxLevel && isAvailable;
		}
	}
	public bool TryToBuy() {
		if (canBeBought) {
			Buy();
			return true;
		}
		else {
			return false;
		}
	}
	/// <summary>
	/// The current opponent's health is stored as a fraction of CharacterStats.opponentHealth
	/// before the level rises, then multiplied back afterwards. This keeps the same percentage if
	/// that value changes with the level.
	/// </summary>
	void Buy() {
		bool myOpponent = false;
		if (opponentNum > -1) {
			myOpponent = (SaveObject.Get<Progress>().curOpponent == opponentNum);
			if (level == 0) {
				SaveObject.Get<Progress>().newOpponent = opponentNum;
			}
		}
		float healthPercent = 0;
		if (myOpponent) {
			healthPercent = SaveObject.Get<Progress>().curOpponentHealth / CharacterStats.opponentHealth;
		}
		ObscuredInt myLvl = (ObscuredInt)levelInfo.GetValue(SaveObject.Get<Progress>());
		myLvl++;
		levelInfo.SetValue(SaveObject.Get<Progress>(), myLvl);

		if (myOpponent) {
			SaveObject.Get<Progress>().curOpponentHealth = (CharacterStats.opponentHealth) * healthPercent; 
		}

		// canOverclock still sees the cached level from before this purchase, because level is
		// only reread in UpdateMe. So overclockPrice rises only for purchases made at or past the
		// normal max.
		if (canOverclock) {
			SaveObject.Get<Progress>().overclockPrice++;
		}
		// A consumable spends a popTart when one is left. Otherwise golds pay neededMoney, read
		// while the discounts still apply. The amount is copied for the delayed tracking lambda.
		if (consumable && SaveObject.Get<Progress>().popTarts > 0) {
			SaveObject.Get<Progress>().popTarts--;
		}
		else {
			SaveObject.Get<Progress>().golds -= neededMoney;
			SaveObject.Get<KongStats>().spent += neededMoney;
			long myNeededMoney = neededMoney;
			PuppetMaster.WaitToDo(() => {
				KongregateGameObject.instance.TrackEconomyTransactions(transform.parent.name, "upgrade_" + stat, -myNeededMoney, "Shop Screen");
			}, 10);
		}
		// The stat's discounts are used up by this purchase, so they are removed only after the
		// price was charged.
		prog.discounts.Remove(stat);
		MissionMaster2.Check("buffedOut");
		UpdateMe();
		AudioController.Play("BB3_SFX_Purchase_Sound");
		FPI.saveMe = true;
		// Ends the first-opponent tutorial: refreshes every item, restores the disabled buttons
		// and parks the pointer off screen.
		if (FPI.inst.firstOpponentTuto) {
			Master.caller.Call("shopUpdatedFromTuto");
			UIButton.RecoverFromDisableAll();
			FPI.inst.firstOpponentTuto = false;
			FPI.pointer.SetActive(false);
			FPI.pointer.transform.position = new Vector3(-10000,-10000,-10000);
		}
		Master.caller.Call("shopUpdated");
		if (myProxy != null) {
			myProxy.OnUpdateMyProxy();
		}
		else {
			FPI.UpdateConsumableDisplay();
		}
	}
	/// <summary>
	/// The level is clamped into the description array, so level 7 with 5 entries shows the last
	/// one.
	/// </summary>
	public string curDescription {
		get {
			if (isAvailable) {
				return description[Mathf.Max(0, Mathf.Min(level, description.Length - 1))];
			}
			else {
				return unavailableDescription;
			}
		}
	}
	/// <summary>
	/// Unavailable non-consumables hide their title behind question marks.
	/// </summary>
	public string curTitle {
		get {
			if (!isAvailable && !consumable) {
				return "??????";
			}
			return title[Mathf.Max(0, Mathf.Min(level, title.Length - 1))];
		}
	}
	void OnDestroy() {
		Master.caller.CancelListen("shopUpdated", UpdateMe);
		Master.caller.CancelListenEcho("checkCanBeBought", canBeBoughtCallback);
		Master.caller.CancelListenEcho<ShopItem>("getAvailableDiscounts", canBeDiscountedCallback);
	}
	/// <summary>
	/// Appends a discount fraction to the product's list, creating and storing the list on first
	/// use. Repeated calls stack through discount.
	/// </summary>
	public static void AddDiscount(string product, float amount) {

		List<float> tmpFloats;
		if (!SaveObject.Get<Progress>().discounts.TryGetValue(product, out tmpFloats)) {
			tmpFloats = new List<float>();
			SaveObject.Get<Progress>().discounts[product] = tmpFloats;
		}
		tmpFloats.Add(amount);
	}
	/// <summary>
	/// Rereads availability before answering. Consumables never count as buyable here.
	/// </summary>
	public bool canBeBoughtCallback() {
		if(consumable) {
			return false;
		}
		checkIfAvailable();
		if(isAvailable) {
			return canBeBought;
		}
		else {
			return false;
		}
	}
	/// <summary>
	/// Offers this item for discounts unless it is at normal max or locked. Returning null
	/// declines.
	/// </summary>
	virtual protected ShopItem canBeDiscountedCallback() {
		if(isMaxLevel) {
			return null;
		}
		checkIfAvailable();
		if(isAvailable) {
			return this;
		}
		else {
			return null;
		}
	}
	void OnSelect(bool instant) {
		selected = true;
		if(instant && myProxy != null) {
			myProxy.Select(true);
		}
	}
	void OnUnSelect(bool instant) {
		selected = false;
	}
	/// <summary>
	/// Levels past the normal table, negative below it. For example, level 3 with 5 costs gives -2.
	/// </summary>
	public int overclockLevel {
		get {
			return level - costs.Length;
		}
	}
	/// <summary>
	/// Overclocking needs a non-negative save overclockLevel, an overclockable item, the buffedOut
	/// flag and normal max reached.
	/// </summary>
	public bool canOverclock {
		get {
			return SaveObject.Get<Progress>().overclockLevel >= 0 && overclockable && SaveObject.Get<Progress>().buffedOut && isMaxLevel;
		}
	}
}
/// <summary>
/// Runs the UIButton selection only when the script allows a purchase, and buys only if that
/// selection succeeds. It always reports true.
/// </summary>
public class ShopItemBuyButton : UIButton {
	public override bool Select(bool instant = false) {
		if (GetComponent<ShopItemBuyButtonScript>().Select()) {
			if (base.Select(instant)) {
				GetComponent<ShopItemBuyButtonScript>().SelectReal();
			}
		}
		return true;
	}
}
public class ShopItemBuyButtonScript : ShopItemPart {
	UIButton button;
	public Renderer shader;
	void Awake() {
		button = GetComponent<ShopItemBuyButton>();
	}
	/// <summary>
	/// Moves the selected mark from the previously bound item to the new one.
	/// </summary>
	public override void Initialize(ShopItem shopItem) {
		if (item != null) {
			item.selected = false;
		}
		shopItem.selected = true;
		base.Initialize(shopItem);
	}
	public override void UpdateMe() {
		button.available = item.isAvailable;
		// The shader overlay is shown whenever the bound item cannot be bought.
		shader.enabled = !item.canBeBought;
		base.UpdateMe();
	}
	/// <summary>
	/// During the first-opponent tutorial only a bound opponent2 item passes.
	/// </summary>
	public bool Select() {
		if (FPI.inst.firstOpponentTuto) {
			if (item == null || item.stat != "opponent2") {
				return false;
			}
		}
		return item.canBeBought;
	}
	/// <summary>
	/// A successful purchase also grants a key and spawns it at the button's position.
	/// </summary>
	internal void SelectReal() {
		if (item.TryToBuy()) {
			SaveObject.Get<Progress>().numKeys++;
			FPI.inst.SpawnKey(transform.position);
		}
	}
}
/// <summary>
/// Detail panel for the chosen item. Its parts are rebound to that item in showItem.
/// </summary>
public class ShopItemExtension : MonoBehaviour {
	ShopItemPart[] childs;
	ShopItem item;
	void Awake() {
		childs = GetComponentsInChildren<ShopItemPart>();
		Master.caller.Listen("shopUpdated", OnShopUpdated);
	}
	void OnShopUpdated() {
		// Parts with no item yet, before the first showItem, are skipped.
		for (int i = childs.Length; i-- > 0; ) {
			if (childs[i].item != null) {
				childs[i].UpdateMe();
			}
		}
		CheckIfOverclock();
	}
	public void showItem(ShopItem item) {
		this.item = item;
		for (int i = childs.Length; i-- > 0; ) {
			childs[i].Initialize(item);
			childs[i].UpdateMe();
		}
		if (FPI.inst.firstOpponentTuto && item.stat == "opponent2") {
			UI.PointTo("buyButton", FPI.pointer);
		}
		CheckIfOverclock();
	}
	/// <summary>
	/// Shows the LevelsOverclock block instead of Levels while the item can overclock.
	/// </summary>
	void CheckIfOverclock() {
		if (item == null) {
			return;
		}
		bool overclock = item.canOverclock;
		transform.FindChild("LevelsOverclock").gameObject.SetActive(overclock);
		transform.FindChild("Levels").gameObject.SetActive(!overclock);
	}
}
/// <summary>
/// Base for item widgets: Initialize binds the item and UpdateMe redraws from it.
/// </summary>
public class ShopItemPart : MonoBehaviour {
	public ShopItem item;
	public virtual void UpdateMe() {

	}
	public virtual void Initialize(ShopItem shopItem) {
		item = shopItem;
	}
}
public class ShopItemPartButton : UIButton {
	internal ShopItem item;
	public override bool Select(bool instant = false) {
		SF = null;
		if(base.Select(instant)) {
			GetComponent<ShopItemPartButtonScript>().Select();
		}
		return true;
	}
	/// <summary>
	/// Highlighting selects the item only when instant or when controllers are in use.
	/// </summary>
	internal void OnHighlight (bool instant = false) {
		if (instant || UI.usesControllers) {
			Select(instant);
		}
	}
}
public class ShopItemPartButtonScript : ShopItemPart {
	public void Select() {
		FPI.shopItemExtension.showItem(item);
	}
}
public class ShopItemPartDescription : ShopItemPart {
	tk2dTextMesh text;
	I2.Loc.Localize loco;
	public override void Initialize(ShopItem shopItem) {
		text = GetComponent<tk2dTextMesh>();
		loco = GetComponent<I2.Loc.Localize>();
		base.Initialize(shopItem);
	}
	public override void UpdateMe() {
		// Treats the description as a localization term, and shows the raw string when SetTerm
		// rejects it.
		if (loco) {
			if (!loco.SetTerm(item.curDescription, null)) {
				text.text = item.curDescription;
			}
		}
		else {
			text.text = item.curDescription;
		}
	}
}
public class ShopItemPartDiscount : ShopItemPart {
	tk2dTextMesh text;
	public override void Initialize(ShopItem shopItem) {
		text = GetComponent<tk2dTextMesh>();
		base.Initialize(shopItem);
	}
	public override void UpdateMe() {
		base.UpdateMe();
		float discountF = item.discount;
		if(discountF == 0) {
			text.text = string.Empty;
		}
		else {
			// Shows the combined discount as a whole percent, so 0.28 becomes 28%.
			text.text = Mathf.RoundToInt((item.discount) * 100) + "%";
		}
	}
}
public class ShopItemPartGraphic : ShopItemPart {
	tk2dSprite spr;
	public override void Initialize(ShopItem shopItem) {
		base.Initialize(shopItem);
		spr = GetComponent<tk2dSprite>();
	}
	/// <summary>
	/// Keeps the last two underscore parts of the sprite name with the leading underscore and
	/// prefixes ui_icon_large. For example, a_b_c_d gives ui_icon_large_c_d, and a _locked name
	/// keeps _locked in its suffix.
	/// </summary>
	public override void UpdateMe() {
		string name = item.spriteDefinition;
		int k = name.LastIndexOf('_');
		k = name.LastIndexOf('_', k - 1);
		name = name.Substring(k);
		spr.SetSprite("ui_icon_large" + name);
	}
}
public class ShopItemPartPrice : ShopItemPart {
	tk2dTextMesh text;
	public bool fullPrice = false;
	Vector3 initPos;
	void Awake() {
		initPos = transform.parent.parent.localPosition;
		text = GetComponent<tk2dTextMesh>();
	}
	public override void Initialize(ShopItem shopItem) {
		base.Initialize(shopItem);
	}
	/// <summary>
	/// With fullPrice true the label shows the undiscounted cost. The discounted label's
	/// grandparent is moved to y -10000 when no discount applies, and is returned to its Awake
	/// position otherwise.
	/// </summary>
	public override void UpdateMe() {
		if (!item.isAvailable) {
			text.text = "locked";
		}
		else if (item.isMaxMaxLevel) {
			text.text = "max level";
		}
		else {
			text.text = UI.spacify(fullPrice ? item.fullPrice : item.neededMoney);
		}

		if (!fullPrice) {
			if (item.fullPrice == item.neededMoney) {
				transform.parent.parent.localPosition = new Vector3(transform.parent.parent.localPosition.x, -10000, transform.parent.parent.localPosition.z);
			}	
			else {
				transform.parent.parent.localPosition = initPos;
			}
		}
	}
}
public class ShopItemPartShowLevel : ShopItemPart {
	tk2dTextMesh text;
	public override void Initialize(ShopItem shopItem) {
		base.Initialize(shopItem);
		text = GetComponent<tk2dTextMesh>();
	}
	public override void UpdateMe() {
		// Overclock levels also show MAX, since isMaxLevel holds from costs.Length upward.
		if (!item.isMaxLevel) {
			text.text = item.level.ToString();
		}
		else {
			text.text = "MAX";
		}
	}
}
public class ShopItemPartTitle : ShopItemPart {
	tk2dTextMesh text;
	I2.Loc.Localize loco;
	public override void Initialize(ShopItem shopItem) {
		text = GetComponent<tk2dTextMesh>();
		loco = GetComponent<I2.Loc.Localize>();
		base.Initialize(shopItem);
	}
	public override void UpdateMe() {
		if (loco) {
			if (!loco.SetTerm(item.curTitle, null)) {
				text.text = item.curTitle;
			}
		}
		else {
			text.text = item.curTitle;
		}
		//Unrendered text is unrendererd
		text.wordWrapHeight += 1;
		text.wordWrapHeight -= 1;
	}
}
public class ShopMoneyField : MonoBehaviour {
	tk2dTextMesh text;
	void Awake() {
		text = GetComponent<tk2dTextMesh>();
		Master.caller.Listen("shopUpdated", UpdateMe);
	}
	/// <summary>
	/// Clamps golds in the save to between 0 and 5000000000000000 before display, and shrinks the
	/// text once golds reach 1000000000000.
	/// </summary>
	void UpdateMe() {
		FPI.inst.UpdatePopTarts();
		if (SaveObject.Get<Progress>().golds < 0)
			SaveObject.Get<Progress>().golds = 0;
		if (SaveObject.Get<Progress>().golds > 5000000000000000)
			SaveObject.Get<Progress>().golds = 5000000000000000;
		text.text = UI.spacify(SaveObject.Get<Progress>().golds);
		if (SaveObject.Get<Progress>().golds >= 1000000000000) {
			text.scale = new Vector3(0.85f, 0.85f, 0.85f);
		} else {
			text.scale = new Vector3(1, 1, 1);
		}
		
	}
	void OnEnable() {
		UpdateMe();
	}
}
public class ShopOpponentsPage : MonoBehaviour {
}
