/*
 * Drives the large detail card for the selected shop item. UpdateMe starts FPI.inst.CardFlip2 only
 * when the item changed. FlipTransition then restyles the card by the item's parent section name,
 * swaps the icon and sets the localized or raw title.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemExtensionCard : ShopItemPart {
	tk2dSprite card;
	tk2dSprite graph;
	tk2dTextMesh text;
	I2.Loc.Localize loco;
	ShopItem lastItem;

	public Color[] colors;
	Renderer locked;
	
	void Awake() {
		card = GetComponent<tk2dSprite>();
		graph = transform.FindChild("actual").GetComponent<tk2dSprite>();
		text = GetComponentInChildren<tk2dTextMesh>();
		loco = GetComponentInChildren<I2.Loc.Localize>();
		locked = graph.transform.FindChild("lock").GetComponent<Renderer>();
	}

	public override void UpdateMe() {
		if(item==lastItem) return;
		FPI.inst.CardFlip2(this, true);
		lastItem = item;
	}
	void FlipTransition() {
		string parentName = item.transform.parent.name;
		// The colour indices do not follow the branch order: orange uses colors[2] and pink uses
		// colors[1]. An unknown parent name keeps the previous card sprite and colour.
		if(parentName=="mainShop") {
			card.SetSprite("ui_card_large_full_blue");
			text.color = colors[0];
		}
		else if(parentName=="opponentShop") {
			card.SetSprite("ui_card_large_full_orange");
			text.color = colors[2];
		}
		else if(parentName=="enemyShop") {
			card.SetSprite("ui_card_large_full_pink");
			text.color = colors[1];
		}
		else if(parentName=="consumableShop") {
			card.SetSprite("ui_card_large_full_green");
			text.color = colors[3];
		}
		UpdateGraphic();
		if(loco) { //if the localization term isn't found show the raw title
			if (!loco.SetTerm(item.curTitle, null)) {
				text.text = item.curTitle;
			}
		} else {
			text.text = item.curTitle;
		}
	}
	/// <summary>
	/// Keeps the last two underscore-separated segments of the name. "a_b_c_d_locked", for example,
	/// loses "_locked", keeps "_c_d", and becomes "ui_icon_large_c_d_locked" with the lock shown.
	/// Names need at least two underscores.
	/// </summary>
	void UpdateGraphic()
	{
		string str = item.spriteDefinition;
		bool isLocked = str.Contains("locked");
		if (isLocked) {
			str = str.Remove(str.IndexOf("_locked"));
			locked.enabled = true;
		} else {
			locked.enabled = false;
		}
		int i = str.LastIndexOf('_');
		i = str.LastIndexOf ('_', i - 1);
		str = str.Substring (i);
		graph.SetSprite ("ui_icon_large"+str+(isLocked?"_locked":string.Empty));
	}
}
