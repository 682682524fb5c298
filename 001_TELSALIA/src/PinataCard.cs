/*
 * Drives one reward card in the pinata and mission reward screens. One of the Show methods
 * (ShowDiscount, ShowConsumable, ShowGetMoney, ShowGetShard) turns on a single content core and
 * fills it in. It then calls Begin, which plays the intro and re-enables clicks after a delay.
 * Selecting the card flips it with a two-stage rotation and swaps its look at the halfway point.
 * Cards coordinate through Master.caller messages: each unopened card answers the "pinataCard?"
 * echo, one card can broadcast "OpenAllCards" to open the rest, and the last card opened shows the
 * continue button.
 */
using UnityEngine;
using System;
using I2.Loc;
using DG.Tweening;

public class PinataCard : UIButton
{
	public tk2dTextMesh discountText;
	public tk2dTextMesh descriptionText;

	public GameObject discountCore;
	public GameObject consumableCore;
	public GameObject cashCore;
	public GameObject candyShardsCore;

	public tk2dSprite cardBG;

	ShopItem item;
	public Color[] colors;
	private GameObject currentCore;

	/// <summary>
	/// Localize handles for the active core's title and description, fetched in UpdateMe; the
	/// description one is set only for cores that have a "description" child.
	/// </summary>
	private Localize locoCardTitleText;
	private Localize locoCardDescriptionText;
	private tk2dSprite rays;

	private tk2dBaseSprite glow;
	/// <summary>
	/// alreadyOPenedOnAllCards guards against opening twice: OnSelect and OnOpenAllCards return
	/// early while it is set, and the Show methods and Begin clear it.
	/// </summary>
	bool isDiscount, isRare, alreadyOPenedOnAllCards;

	public bool isMissionReward;

	private Tweener twe1, twe2;

	private bool isShard = false;

	/// <summary>
	/// Mission reward cards listen for "rewardReceived", which destroys them; other cards listen
	/// for "OpenAllCards" so another card can open them.
	/// </summary>
	protected override void Awake2()
	{
		base.Awake2();
		rays = transform.FindChild("core/back/rays").GetComponent<tk2dSprite>();
		glow = transform.FindChild("core/back/glow").GetComponent<tk2dBaseSprite>();
		if(isMissionReward)
		{
			Master.caller.Listen("rewardReceived", OnRewardReceived);
		}
		else 
			Master.caller.Listen("OpenAllCards", OnOpenAllCards);
	}

	void OnDisable()
	{
		Master.caller.CancelListen("rewardReceived", OnRewardReceived);
	}

	protected override void OnDestroy()
	{
		Master.caller.CancelListen("OpenAllCards", OnOpenAllCards);
		Master.caller.CancelListenEcho("pinataCard?", OnCheckPinataCard);
		base.OnDestroy();
	}

	private void OnRewardReceived()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// The random delay of 5 to 19 (the integer Range excludes 20) staggers the cards opening
	/// together. Setting the flag first makes repeated broadcasts do nothing while one opening is
	/// already pending.
	/// </summary>
	void OnOpenAllCards()
	{
		if(alreadyOPenedOnAllCards)
			return;
		alreadyOPenedOnAllCards = true;
		PuppetMaster.WaitToDo(OnSelectOnAllCards, UnityEngine.Random.Range(5, 20));
	}
	void OnSelectOnAllCards()
	{
		// The flag is cleared here so that OnSelect's own guard lets this call through.
		alreadyOPenedOnAllCards = false;
		OnSelect();
	}


	/// <summary>
	/// prize is a fraction: 0.35 shows "-35%", and anything above 0.5 marks the card rare.
	/// </summary>
	internal void ShowDiscount(ShopItem item, float prize)
	{
		transform.rotation = new Quaternion();
		transform.localScale = new Vector3(1, 1, 1);

		cashCore.SetActive(false);

		// isDiscount stays true only while UpdateMe runs, so that UpdateMe colours the core's
		// frontBG instead of the main card background.
		isDiscount = true;
		consumableCore.SetActive(false);
		candyShardsCore.SetActive(false);
		currentCore = discountCore;
		currentCore.SetActive(true);
		tk2dTextMesh rebatePrice = currentCore.transform.FindChild("Rebates/rebateParent/rebatePrice").GetComponent<tk2dTextMesh>();
		// Shows the amount saved, fullPrice minus neededMoney, as spaced digits, then re-centres
		// it.
		rebatePrice.text = UI.spacify(item.fullPrice - item.neededMoney);
		rebatePrice.Commit();
		rebatePrice.GetComponentInParent<CenterMe>().UpdateMe();
		// The field must be set before UpdateMe, which reads this.item and not the parameter.
		this.item = item;
		UpdateMe();

		discountText.text = "          -" + ((int)(prize * 100)) + "%";
		isDiscount = false;

		// The label is hidden until OnCardFlipTransition shows it halfway through the flip.
		discountText.transform.parent.gameObject.SetActive(false);
		isRare = prize > 0.5f;

	}

	/// <summary>
	/// Shared setup for shop item cards. It registers the card as unopened for the "pinataCard?"
	/// echo and styles the title and background from the name of the item's parent shop. It sets
	/// the title term and icon, runs the intro, and finally turns the card 180 degrees on Y, which
	/// the two 90-degree steps in CardFlip undo.
	/// </summary>
	private void UpdateMe()
	{
		alreadyOPenedOnAllCards = false;
		Master.caller.ListenEcho("pinataCard?", OnCheckPinataCard);
		transform.FindChild("core/back").transform.localPosition = new Vector3(0, 0, 1);
		// The shop is identified only by the name of the item's parent object; an unknown name
		// leaves the sprite and colour as they were.
		string parentName = item.transform.parent.name;
			locoCardTitleText = currentCore.transform.FindChild("title").GetComponent<Localize>();
			if(currentCore.transform.FindChild("description"))
			{
				locoCardDescriptionText = currentCore.transform.FindChild("description").GetComponent<Localize>();
			}

		tk2dTextMesh titleText = currentCore.transform.FindChild("title").GetComponent<tk2dTextMesh>();

		// For discounts, cardBG is pointed at the core's frontBG for the colour switch below and
		// restored afterwards, so the field still refers to the main background.
		tk2dSprite saveCardBG = cardBG;
		if(isDiscount)
		{
			cardBG.SetSprite("ui_card_large_full_red");
			cardBG = currentCore.transform.FindChild("frontBG").GetComponent<tk2dSprite>();
		}

		if(parentName == "mainShop")
		{
			cardBG.SetSprite("ui_card_large_full_blue");
			// colors must hold at least four entries: index 0 blue shop, 1 pink, 2 orange, 3 both
			// green variants.
			titleText.color = colors[0];
		}
		else if(parentName == "opponentShop")
		{
			cardBG.SetSprite("ui_card_large_full_orange");
			titleText.color = colors[2];
		}
		else if(parentName == "enemyShop")
		{
			cardBG.SetSprite("ui_card_large_full_pink");
			titleText.color = colors[1];
		}
		else if(parentName == "consumableShop")
		{
			cardBG.SetSprite("ui_card_large_full_green");
			titleText.color = colors[3];
		}
		else if(parentName == "sc_BuyWithMoneySection3")
		{
			cardBG.SetSprite("ui_card_large_half_green");
			titleText.color = colors[3];
		}

		if(isDiscount)
		{
			cardBG = saveCardBG;
		}


		locoCardTitleText.SetTerm(item.curTitle);

		UpdateGraphic();

		if(Loto.isSuper)
			transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

		Begin();
		transform.rotation = Quaternion.Euler(0, 180, 0);

	}

	private bool OnCheckPinataCard()
	{
		return true;
	}

	/// <summary>
	/// Keeps the part of the item's sprite name from its second-to-last underscore onward and
	/// appends it to "ui_icon_large". For example "a_b_c" gives "_b_c" and then
	/// "ui_icon_large_b_c". The name is expected to contain at least two underscores.
	/// </summary>
	private void UpdateGraphic()
	{
		string spriteDefinition = item.spriteDefinition;
		int nL = spriteDefinition.LastIndexOf('_');
		nL = spriteDefinition.LastIndexOf('_', nL - 1);
		spriteDefinition = spriteDefinition.Substring(nL);
		currentCore.transform.FindChild("item").GetComponent<tk2dSprite>().SetSprite("ui_icon_large" + spriteDefinition);
	}

	internal void ShowConsumable(string sprName)
	{
		transform.rotation = new Quaternion();
		transform.localScale = new Vector3(1, 1, 1);

		discountCore.SetActive(false);
		cashCore.SetActive(false);
		candyShardsCore.SetActive(false);
		currentCore = consumableCore;
		currentCore.SetActive(true);

		try
		{
			// Looks the shop item up by asking the listeners registered under sprName. If that
			// lookup throws, the error is logged and item keeps its previous value.
			item = Master.caller.Echo<ShopItem>(sprName)[0];
		}
		catch
		{
			Debug.LogError(sprName + " NOT FOUND MOTHAFOCKA!");
		}

		isRare = sprName == "twiceMoney";
		UpdateMe();


		// Set after UpdateMe, because UpdateMe is what fetches locoCardDescriptionText for this
		// core.
		locoCardDescriptionText.SetTerm(item.curDescription);
	}

	/// <summary>
	/// Opens this card. When the player stats nP plus nSP reach 3, or a big bunch is already
	/// active, it broadcasts "OpenAllCards". This card ignores its own broadcast because its flag
	/// is already set.
	/// </summary>
	void OnSelect()
	{
		if(alreadyOPenedOnAllCards)
			return;
		alreadyOPenedOnAllCards = true;
		if((int)SaveObject.Get<KongStats>().nP + (int)SaveObject.Get<KongStats>().nSP >= 3 || Loto.bigBunch)
		{
			Loto.bigBunch = true;
			Master.caller.Call("OpenAllCards");
		}

		if (isRare)
		{
			AudioController.Play("PercussionStinger_1");
			// The rare shake is jumped to its end and played backwards, so it runs in reverse and
			// CardFlip fires on rewind, once the card is back at rest.
			var twe = transform.DOShakeRotation(0.9f, new Vector3(0, 0, 5), 20, 90, true).OnRewind(CardFlip);
			twe.Goto(0.9f);
			twe.PlayBackwards();

			// When overriden, twe still holds the rotation shake, so the next two calls act on
			// that tween again.
			if(!overriden)
				twe = transform.DOShakePosition(1, new Vector3(30, 30, 0), 20, 90, false, true);
			twe.Goto(1);
			twe.PlayBackwards();
			glow.GetComponent<Renderer>().enabled = true;
			if(!overriden)
				glow.color = new Color(1, 1, 1, 0);
			glow.DOSpriteColor(new Color(1, 1, 1, 1), 0.9f).SetEase(Ease.InQuad);
		}
		else
			CardFlip();
		



		GetComponent<Collider2D>().enabled = false;
		available = false;

		// The echo listener must be removed before the check below, or this card would count
		// itself as still unopened.
		Master.caller.CancelListenEcho("pinataCard?", OnCheckPinataCard);

		ShowNextIfNothingLeft();
	}

	private void ShowNextIfNothingLeft()
	{
		if(!CheckIfSomePinataCardLeft())
		{
			// Only the card that finds no other card left schedules the continue button.
			PuppetMaster.WaitToDo(ShowFinshPinataButton, 30);
		}
	}

	private void ShowFinshPinataButton()
	{
		if(!isMissionReward)
			UI.GetButton("pinataContinue").gameObject.SetActive(true);
		else
			UI.Get("missionContinue").gameObject.SetActive(true);
	}

	private bool CheckIfSomePinataCardLeft()
	{
		return Master.caller.Echo("pinataCard?");
	}

	/// <summary>
	/// Flips the card with two 90-degree turns about its local Y axis, each lasting a random 0.1 to
	/// 0.15 s, the second delayed by the first. OnCardFlipTransition runs between them, when the
	/// card is edge-on. Meanwhile the core rises 30 units and drops back, and the cores that Begin
	/// shrank to 0.1 return to full scale.
	/// </summary>
	public void CardFlip()
	{
		AudioController.Play("BB3_SFX_Card_Flips");
		available = false;
		float t1 = UnityEngine.Random.Range(0.1f, 0.15f);
		float t2 = UnityEngine.Random.Range(0.1f, 0.15f);
		transform.FindChild("core/discount").DOScale(1, 0.05f);
		transform.FindChild("core/condumable").DOScale(1, 0.05f);
		transform.FindChild("core/cash").DOScale(1, 0.05f);
		transform.DORotate(new Vector3(0, 90, 0), t1, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad).OnComplete(OnCardFlipTransition);
		transform.DORotate(new Vector3(0, 90, 0), t2, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).SetDelay(t1);
		transform.FindChild("core").DOLocalMoveY(30, t1).SetEase(Ease.OutQuad);
		transform.FindChild("core").DOLocalMoveY(0, t2).SetEase(Ease.InQuad).SetDelay(t1);

		if(isRare)
		{
			AudioController.Play("BB3_SFX_Card_Flip_Celebration_03");
			Puppet.instantiate("ui/cardSparkles",transform.position - new Vector3(0, 0, 70));
		}

		if(overriden)
			transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
	}

	void OnCardFlipTransition()
	{
		discountText.transform.parent.gameObject.SetActive(true);
		// Moves the back layer from z 1, where UpdateMe put it, to z 10, and gives the core a
		// random tilt of up to 2 degrees.
		transform.FindChild("core/back").transform.localPosition = new Vector3(0, 0, 10);
		Vector3 rote = transform.FindChild("core").rotation.eulerAngles;
		rote.z = UnityEngine.Random.Range(-2f, 2f);
		transform.FindChild("core").rotation = Quaternion.Euler(rote);
		discountText.transform.parent.gameObject.SetActive(true);
		ShowCardFlipGlow();
		// Shard cards refresh the dust display only while the missions debrief page is shown;
		// isShard is cleared so later flips skip this.
		if(isShard && UI.GetPage("sc_missionsInDebrief").isShown)
		{
			FPI.inst.updateDustVisualInMissions();
			FPI.inst.UpdateAllDustsectionInMission();
		}
		isShard = false;
	}

	/// <summary>
	/// Rays spin 120 degrees over 1.1 s while scaling 0 to 1 and back to 0. The glow flashes to
	/// full over 0.2 s, then fades over 0.75 s to 0.33 alpha if the card is rare or 0 if not.
	/// </summary>
	private void ShowCardFlipGlow()
	{
		Renderer raysR = rays.GetComponent<Renderer>();
		Renderer glowR = glow.GetComponent<Renderer>();
		raysR.enabled = true;
		glowR.enabled = true;
		rays.transform.rotation = new Quaternion();
		rays.transform.DORotate(new Vector3(0, 0, 120), 1.1f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetDelay(0.1f);

		rays.transform.localScale = new Vector3(0, 0, 1);
		rays.transform.DOScale(1, 0.55f).SetEase(Ease.OutQuart);
		rays.transform.DOScale(0, 0.55f).SetDelay(0.55f).SetEase(Ease.InQuart);

		glow.color = new Color(1, 1, 1, 0);
		glow.DOSpriteColor(new Color(1, 1, 1, 1), 0.2f).SetEase(Ease.OutQuad);
		glow.DOSpriteColor(new Color(1, 1, 1, isRare ? 0.33f : 0), 0.75f).SetDelay(0.75f).SetEase(Ease.InQuad).OnComplete(()=>
		{
			// The card may be destroyed before the tween ends, by Finish or OnRewardReceived, and
			// a destroyed Unity object compares equal to null.
			if(this == null)
				return;
			if(isRare)
				BeginGlowBoucle();
			else
			{
				glowR.enabled = false;
				raysR.enabled = false;
			}
		});

	}

	/// <summary>
	/// Rare cards keep a pulsing glow: GlowBoucle1 and GlowBoucle2 chain each other, between 0.75
	/// and 0.25 alpha. The loop stops once the object is inactive in the hierarchy.
	/// </summary>
	private void BeginGlowBoucle()
	{
		glow.GetComponent<Renderer>().enabled = true;
		GlowBoucle1();
		rays.GetComponent<Renderer>().enabled = false;
	}

	private void GlowBoucle2()
	{
		if(!gameObject.activeInHierarchy)
			return;
		glow.DOSpriteColor(new Color(1, 1, 1, 0.25f), 1).SetEase(Ease.InQuad).OnComplete(GlowBoucle1);
	}
	private void GlowBoucle1()
	{
		if(!gameObject.activeInHierarchy)
			return;
		glow.DOSpriteColor(new Color(1, 1, 1, 0.75f), 0.75f).SetEase(Ease.OutQuad).OnComplete(GlowBoucle2);
	}

	/// <summary>
	/// Intro shared by every Show method. The card grows from 0.25 to its current scale and turns
	/// to 180 degrees on Y with a tilt of up to 3 degrees. Clicks stay off until the delayed
	/// callback at 25 re-enables the collider and available. The tweens are stored in twe1 and twe2
	/// so BeginOverride can kill them.
	/// </summary>
	internal void Begin()
	{
		GetComponent<Collider2D>().enabled = false;
		alreadyOPenedOnAllCards = false;
		available = false;
	  
		Vector3 a = transform.localScale;
		transform.localScale = new Vector3(0.25f, 0.25f, 1);
		twe1 = transform.DOScale(a, 0.5f);
		rays.GetComponent<Renderer>().enabled = false;
		glow.GetComponent<Renderer>().enabled = true;
		glow.color = new Color(1, 1, 1, 1);
		glow.DOSpriteColor(new Color(1, 1, 1, 0), 1).SetDelay(0.55f).SetEase(Ease.OutQuad);

		PuppetMaster.WaitToDo(()=>
		{
			available = true;
			GetComponent<Collider2D>().enabled = true;},  25);
		twe2 = transform.DORotate(new Vector3(0, 180, UnityEngine.Random.Range(-3f, 3f)), 0.4f);
		transform.FindChild("core/discount").DOScale(0.1f, 0.01f);
		transform.FindChild("core/condumable").DOScale(0.1f, 0.01f);
		transform.FindChild("core/cash").DOScale(0.1f, 0.01f);
	}

	/// <summary>
	/// Set by BeginOverride. It changes how OnSelect shakes and fades the glow and makes CardFlip
	/// restore a scale of 1.
	/// </summary>
	bool overriden;
	/// <summary>
	/// Turns the card into an automatic reveal. It stops the intro, shrinks the card to 0.5 and
	/// grows it to 0.75, then opens it after a delay of 3 and removes it after 100 if rare or 55
	/// otherwise.
	/// </summary>
	public void BeginOverride()
	{
		GetComponent<Collider2D>().enabled = false;
		transform.localScale = new Vector3(0.5f, 0.5f, 1);
		twe1.Kill();
		twe2.Kill();
		transform.DOScale(0.75f, 0.3f);
		available = false;
		// Disabling again at 25 and 26 keeps Begin's delayed re-enable, also scheduled at 25, from
		// leaving the card clickable.
		PuppetMaster.WaitToDo(()=>
			{
				available = false;
				GetComponent<Collider2D>().enabled = false;},  25);
		PuppetMaster.WaitToDo(()=>{
				available = false;
				GetComponent<Collider2D>().enabled = false;}, 26);
		PuppetMaster.WaitToDo(OnSelect, 3);
		PuppetMaster.WaitToDo(Finish, isRare ? 100 : 55);
		overriden = true;
	}

	void Finish()
	{
		transform.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(()=>{
				Destroy(gameObject);});
		Puppet.instantiate("ui/cardSparkles",transform.position - new Vector3(0, 0, 70));
	}

	/// <summary>
	/// p is 1-based and is lowered by one before use. It indexes the cash and sprite rows for the
	/// current chest level and is clamped to each row. For example p = 3 gives index 2 and is rare;
	/// p = 9 with a three-entry row also gives index 2.
	/// </summary>
	internal void ShowGetMoney(int p)
	{
		alreadyOPenedOnAllCards = false;
		p -= 1;
		transform.rotation = new Quaternion();
		transform.localScale = new Vector3(1, 1, 1);
		isRare = p == 2;
		consumableCore.SetActive(false);
		discountCore.SetActive(false);
		candyShardsCore.SetActive(false);
		currentCore = cashCore;
		currentCore.SetActive(true);
		discountText.transform.parent.gameObject.SetActive(false);

		long[] ar =  ShopStats.chestCash[(int)SaveObject.Get<Progress>().chestLevel];
		string[] ga =  ShopStats.chestGraph[(int)SaveObject.Get<Progress>().chestLevel];

		// The amount is scaled by the new-game money multiplier and truncated to long. It is added
		// to gold and to both earn counters as soon as the card is shown, not when it is opened.
		long cash = (long)(ar[Mathf.Clamp(p, 0, ar.Length - 1)] * FPI.moneyMultWithNewGame);
		string graph = ga[Mathf.Clamp(p, 0, ga.Length - 1)];

		Progress pro = SaveObject.Get<Progress>();
		pro.golds += cash;

		SaveObject.Get<KongStats>().earn += cash;
		SaveObject.Get<KongStats>().earn2 += cash;
	    

		currentCore.transform.FindChild("discountSpr/discountText").GetComponent<tk2dTextMesh>().text = UI.spacify(cash);
		currentCore.transform.FindChild("discountSpr/discountText").GetComponent<tk2dTextMesh>().Commit();
		currentCore.transform.FindChild("discountSpr/discountText").GetComponentInParent<CenterMe>().UpdateMe();

		cardBG.SetSprite("ui_card_large_yellow");

		currentCore.transform.FindChild("item").GetComponent<tk2dSprite>().SetSprite(graph);

		transform.rotation = Quaternion.Euler(0, 180, UnityEngine.Random.Range(0, 2));

	
		if(Loto.isSuper)
			transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		Begin();
		Master.caller.ListenEcho("pinataCard?", OnCheckPinataCard);
	}


	/// <summary>
	/// Shard cards always grant 25 dust, which is added when the card is shown, and are always
	/// rare.
	/// </summary>
	internal void ShowGetShard()
	{
		int dust = 25;
		isShard = true;
		alreadyOPenedOnAllCards = false;
		transform.rotation = new Quaternion();
		transform.localScale = new Vector3(1, 1, 1);
		isRare = true;
		cashCore.SetActive(false);
		consumableCore.SetActive(false);
		discountCore.SetActive(false);
		currentCore = candyShardsCore;
		currentCore.SetActive(true);

		long[] ar =  ShopStats.chestCash[(int)SaveObject.Get<Progress>().chestLevel];
		string[] ga =  ShopStats.chestGraph[(int)SaveObject.Get<Progress>().chestLevel];

		FPI.inst.addDustThisGame(dust);

		currentCore.transform.FindChild("discountSpr/discountText").GetComponent<tk2dTextMesh>().text = UI.spacify(dust);
		currentCore.transform.FindChild("discountSpr/discountText").GetComponent<tk2dTextMesh>().Commit();
		currentCore.transform.FindChild("discountSpr/discountText").GetComponentInParent<CenterMe>().UpdateMe();

		transform.rotation = Quaternion.Euler(0, 180, UnityEngine.Random.Range(0, 2));
		if(Loto.isSuper)
			transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		Begin();
		Master.caller.ListenEcho("pinataCard?", OnCheckPinataCard);

		discountText.transform.parent.gameObject.SetActive(false);
		discountText.transform.parent.gameObject.SetActive(false);

		cardBG.SetSprite("ui_card_large_full_purple");

	}
}
