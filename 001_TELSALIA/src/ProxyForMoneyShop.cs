/*
 * A shop card button stands in for whichever item in the current buy section shares its shopSlot.
 * It first looks for a ShopItem, paid in the in-game currency, and falls back to a
 * BuyWithMoneyButton, a real-money purchase. Master.caller events drive it: a section change
 * either redraws the card at once or sets transitting, stores UpdateToNewProxy as flipAction and
 * schedules a card flip that later runs it through FlipTransition. UpdateToNewProxy copies
 * sprites, texts, colours and price state from the linked item, and CleanSelect forwards selection
 * to that item. Flash cards (isFlash) skip most child setup and are pointed at a sale through
 * updateFlash.
 */
using UnityEngine;
using System;

public class ProxyForMoneyShop : UIButton
{
    /// <summary>
    /// The linked ShopItem; when set, toProxy2 stays null, and toProxy holds the transform of
    /// whichever of the two is linked.
    /// </summary>
    private ShopItem toProxy1;
    private Transform toProxy;
    private BuyWithMoneyButton toProxy2;
    /// <summary>
    /// While true, OnUpdateMyProxy leaves the buyable highlight alone; only UpdateToNewProxy clears
    /// it.
    /// </summary>
    private bool transitting = false; //to avoid the "select" action while transitting.

    public int shopSlot; //primary: 1;

    /// <summary>
    /// Holds the redraw to run when the flip reaches FlipTransition; it is set only by
    /// OnChangedSection.
    /// </summary>
    private Action flipAction;

    private tk2dSprite mainSprite;
    private tk2dSprite buttonSprite;
    private GameObject canBuySprite;
    private GameObject flashSprite;
    private tk2dTextMesh price;
    private TextMesh priceDynamic;
    private tk2dTextMesh description;
    private tk2dTextMesh title;
    private tk2dTextMesh flashPrice;
    private TextMesh flashPriceDynamic;
    private GameObject boughtClip;
    private tk2dSprite currencySprite;
    private Renderer shadow;

    public Boolean isFlash = false;

    Renderer cantBuySprite;

    protected override void Awake2()
    {
        base.Awake2();
        Master.caller.Listen("changedBuyWithMoneySection", OnChangedSection);
        Master.caller.Listen("changedBuyWithMoneySectionImmediate", OnChangedShopSectionImmediate);
        Master.caller.Listen("shopUpdated", OnShopUpdated);
        buttonSprite = GetComponent<tk2dSprite>();
        mainSprite = transform.FindChild("graph").GetComponent<tk2dSprite>();
        // Flash cards skip these lookups, so canBuySprite, flashSprite, cantBuySprite, boughtClip
        // and the price fields stay null for them; later code returns early for isFlash before
        // using them.
        if (!isFlash)
        {
            canBuySprite = transform.FindChild("buyable").gameObject;
            flashSprite = transform.FindChild("price/myFlash").gameObject;
            flashPrice = flashSprite.GetComponentInChildren<tk2dTextMesh>();
            flashPriceDynamic = flashSprite.GetComponentInChildren<TextMesh>();
            cantBuySprite = transform.FindChild("price/cantbuyShade").GetComponent<Renderer>();
            cantBuySprite.enabled = false;
            flashSprite.SetActive(false);
            canBuySprite.SetActive(false);
            // The shadow is moved up to the card's grandparent, and CardShadow is told to follow
            // this transform so it keeps tracking the card after the move.
            if (transform.parent.FindChild("shadow"))
            {
                shadow = transform.parent.FindChild("shadow").GetComponent<Renderer>();
                shadow.transform.parent = transform.parent.parent;
                shadow.GetComponent<CardShadow>().toFollow = transform;
            }
            Transform boughtClicp = transform.FindChild("boughtClip");
            if (boughtClicp)
            {
                boughtClip = boughtClicp.gameObject;
                boughtClip.SetActive(false);
            }
        }
        tk2dTextMesh[] allText = GetComponentsInChildren<tk2dTextMesh>();
        int loop = allText.Length;
        // Walks from the last element to the first, so if several children share a name, the one
        // found first by GetComponentsInChildren is assigned last and wins.
        while (loop-- > 0)
        {
            tk2dTextMesh current = allText[loop];
            if (current.name == "title")
            {
                this.title = current;
            }
            else if (current.name == "description")
            {
                this.description = current;
            }
            else if (current.name == "price")
            {
                this.price = current;
            }
        }
        TextMesh[] allText2 = GetComponentsInChildren<TextMesh>();
        loop = allText2.Length;
        while (loop-- > 0)
        {
            TextMesh current = allText2[loop];
            if (current.name == "priceDynamic")
            {
                this.priceDynamic = current;
            }
        }
        if (!isFlash)
        {
            // The currency icon is a sibling named item under the price text's parent.
            currencySprite = price.transform.parent.FindChild("item").GetComponent<tk2dSprite>();
            // Moves the price child out from under this object; the price-path lookups above must
            // run first, because FindChild searches only direct children and will no longer find
            // it here.
            transform.FindChild("price").parent = transform.parent.parent;
            Master.caller.Listen("updateNewPurchase", OnNewPurchase);
        }
    }

    void OnShopUpdated()
    {
        // cantBuySprite is null on flash cards, so only non-flash cards linked to a ShopItem react
        // to shop updates.
        if (toProxy1 != null && cantBuySprite != null)
        {
            cantBuySprite.enabled = !toProxy1.canBeBought;

            ShowPopTart();
        }
    }

    void OnNewPurchase()
    {
        // When the linked purchase is the t30_everything bundle and FPI reports everything bought,
        // boughtAll is broadcast and the flash badge is hidden.
        if (toProxy2 != null && toProxy2.myBuy == "t30_everything" && FPI.boughtAll())
        {
            Master.caller.Call("boughtAll");
            flashSprite.SetActive(false);
        }
        // The bought marker mirrors the linked money item and is hidden when there is none.
        if (toProxy2)
            boughtClip.SetActive(toProxy2.bought);
        else
            boughtClip.SetActive(false);
    }

    /// <summary>
    /// Changes only the local z of toPlace and keeps its x and y.
    /// </summary>
    public void placeZ(Transform toPlace, float z)
    {
        Vector3 pos = toPlace.transform.localPosition;
        pos.z = z;
        toPlace.transform.localPosition = pos;
    }

    void OnUpdateProxies()
    {
    }

    protected override void OnDestroy()
    {
        Master.caller.CancelListen("changedBuyWithMoneySection", OnChangedSection);
        Master.caller.CancelListen("changedBuyWithMoneySectionImmediate", OnChangedShopSectionImmediate);
        Master.caller.CancelListen("shopUpdated", OnShopUpdated);
        base.OnDestroy();
    }

    void OnChangedShopSectionImmediate()
    {
        // With no current section, the old links are kept, but the card is still redrawn below.
        if (FPI.currentBuySection != null)
        {
            ShopItem[] childsTransform = FPI.currentBuySection.GetComponentsInChildren<ShopItem>();
            BuyWithMoneyButton[] childs2 = FPI.currentBuySection.GetComponentsInChildren<BuyWithMoneyButton>();

            int loop = childsTransform.Length;

            // Clears the old item's back-reference before relinking, so a previously linked item
            // no longer points at this card.
            if (toProxy1 != null)
            {
                toProxy1.myProxy2 = null;
            }
            toProxy1 = null;
            if (toProxy2 != null)
            {
                toProxy2.myProxy = null;
            }
            toProxy = null;
            toProxy2 = null;
            // Searches downward, so with duplicate slots the lowest index wins; a ShopItem match
            // takes priority and the money buttons are searched only when none is found.
            while (loop-- > 0)
            {
                if (childsTransform[loop].shopSlot == shopSlot)
                {
                    toProxy1 = childsTransform[loop];
                }
            }
            if (toProxy1 != null)
            {
                toProxy1.myProxy2 = this;
                toProxy = toProxy1.transform;
            }
            else
            {
                loop = childs2.Length;
                while (loop-- > 0)
                {
                    if (childs2[loop].shopSlot == shopSlot)
                    {
                        toProxy2 = childs2[loop];
                    }
                }
                if (toProxy2 != null)
                {
                    toProxy2.myProxy = this;
                    toProxy = toProxy2.transform;
                }
            }
            available = (toProxy1 != null && toProxy2 != null);
        }
        // Redraws at once, with no flip and without setting transitting.
        UpdateToNewProxy();
    }

    void OnChangedSection()
    {
        // Stays true until the delayed UpdateToNewProxy clears it, which blocks OnUpdateMyProxy
        // during the flip.
        transitting = true;
        // Unlike the immediate handler, this assumes FPI.currentBuySection is set.
        ShopItem[] childsTransform = FPI.currentBuySection.GetComponentsInChildren<ShopItem>();
        BuyWithMoneyButton[] childs2 = FPI.currentBuySection.GetComponentsInChildren<BuyWithMoneyButton>();

        int loop = childsTransform.Length;


        if (toProxy1 != null)
        {
            toProxy1.myProxy2 = null;
        }
        toProxy1 = null;
        if (toProxy2 != null)
        {
            toProxy2.myProxy = null;
        }
        toProxy = null;
        toProxy2 = null;
        while (loop-- > 0)
        {
            if (childsTransform[loop].shopSlot == shopSlot)
            {
                toProxy1 = childsTransform[loop];
            }
        }
        if (toProxy1 != null)
        {
            toProxy1.myProxy2 = this;
            toProxy = toProxy1.transform;
        }
        else
        {
            loop = childs2.Length;
            while (loop-- > 0)
            {
                if (childs2[loop].shopSlot == shopSlot)
                {
                    toProxy2 = childs2[loop];
                }
            }
            if (toProxy2 != null)
            {
                toProxy2.myProxy = this;
                toProxy = toProxy2.transform;
            }
        }
        available = (toProxy1 != null && toProxy2 != null);
        flipAction = UpdateToNewProxy;
        // The flip delay grows with x, so cards flip left to right: x -400 gives 0, x 0 gives 6,
        // and x 200 gives 9.
        int area = (int)((transform.position.x + 400) * 0.015f);
        if (!isFlash)
        {
            // Flash cards are not flipped, so their stored flipAction is not run here.
            PuppetMaster.WaitToDo(() => { FPI.inst.CardFlip2(this, true); }, area, null, GameState.Player1, 0, UpdatePhase.Update);
        }
    }

    public void updateFlash(string sale)
    {
        // Links straight to the money item registered under the sale key; toProxy1 and the item's
        // back-reference are left untouched.
        toProxy2 = BuyWithMoneyButton.buyWithMoneyItems[sale];
        toProxy = toProxy2.transform;
        // Refreshes the item's texts before they are copied onto this card.
        toProxy2.UpdateTexts();
        UpdateToNewProxy();
        available = true;
    }

    //If there is no sale, disable the forward card too!
    void UpdateToNewProxy()
    {
        transitting = false;
        if (toProxy == null)
        {
            // A flash card with nothing to show stays as it is; a normal card hides itself and all
            // its detached parts.
            if (isFlash)
            {
                return;
            }
            gameObject.SetActive(false);
            canBuySprite.SetActive(false);
            flashSprite.SetActive(false);

            // Deactivating this object alone would not hide the price display, since Awake2 moved
            // it out from under this object, so it is switched off separately through the price
            // text's ancestors.
            price.transform.parent.parent.gameObject.SetActive(false);
            cantBuySprite.enabled = false;
            if (shadow)
            {
                shadow.enabled = false;
            }
        }
        else
        {
            gameObject.SetActive(true);
            if (!isFlash)
            {
                price.transform.parent.parent.gameObject.SetActive(true);
                // Activation is requested again on a later update as well as right away.
                PuppetMaster.WaitToDo(() => { gameObject.SetActive(true); }, 0, null, GameState.Player1, 0, UpdatePhase.Update);
            }
            // Only sprite names are copied, so both sprites must exist in the collections already
            // used by this card.
            buttonSprite.SetSprite(toProxy.GetComponent<tk2dSprite>().CurrentSprite.name);
            mainSprite.SetSprite(toProxy.FindChild("graph").GetComponent<tk2dSprite>().CurrentSprite.name);


            // Text is copied after a delay, and toProxy is checked again because a section change
            // may clear it before the action runs.
            PuppetMaster.WaitToDo(() => {
                if (toProxy == null)
                {
                    return;
                }
                title.text = toProxy.FindChild("title").GetComponent<tk2dTextMesh>().text;
                PuppetMaster.WaitToDo(() => {
                    if (title.GetComponent<TextMesh>())
                    {
                        // If the source has no TextMesh, GetComponent gives null and the access
                        // throws; the catch then falls back to the tk2dTextMesh text.
                        try { title.GetComponent<TextMesh>().text = toProxy.FindChild("title").GetComponent<TextMesh>().text; }
                        catch { title.GetComponent<TextMesh>().text = toProxy.FindChild("title").GetComponent<tk2dTextMesh>().text; }
                    }
                }, 0, null, GameState.Player1, 0, UpdatePhase.Update);
            }, 1, null, GameState.Player1, 0, UpdatePhase.Update);

            PuppetMaster.WaitToDo(() => {
                if (toProxy == null)
                {
                    return;
                }
                description.text = toProxy.FindChild("description").GetComponent<tk2dTextMesh>().text;
                PuppetMaster.WaitToDo(() =>
                {
                if (description.GetComponent<TextMesh>())
                {
                    try { description.GetComponent<TextMesh>().text = toProxy.FindChild("description").GetComponent<TextMesh>().text; }
                    catch { description.GetComponent<TextMesh>().text = toProxy.FindChild("description").GetComponent<tk2dTextMesh>().text; }
                }
                }, 0, null, GameState.Player1, 0, UpdatePhase.Update);
            }, 1, null, GameState.Player1, 0, UpdatePhase.Update);
            // When dynamic localization is needed, colours come later from UpdateColor2; otherwise
            // the title colour is copied directly.
            if (I2.Loc.Localize.nowNeedsDynamic)
            {
                PuppetMaster.WaitToDo(UpdateColor2, 2, null, GameState.Player1, 0, UpdatePhase.Update);
            }
            else
            {
                title.color = toProxy.FindChild("title").GetComponent<tk2dTextMesh>().color;
            }
            if (toProxy2 != null && toProxy2.myBuy == "t30_everything" && FPI.boughtAll())
            {
                Master.caller.Call("boughtAll");
                flashSprite.SetActive(false);
            }
            // Flash cards stop here, before any of the price and buy-state parts that they lack.
            if (isFlash)
            {
                return;
            }
            cantBuySprite.enabled = false;

            // ShopItem branch: the card is always selectable, shows the in-game currency price and
            // marks whether the item can be bought.
            if (toProxy1 != null)
            {
                UIButton myButton = GetComponent<UIButton>();
                // This local shadows the available field; the button's state is set through
                // myButton instead.
                bool available = true;
                GetComponent<Collider2D>().enabled = available;
                myButton.available = available;
                price.gameObject.SetActive(true);
                currencySprite.gameObject.SetActive(true);
                priceDynamic.gameObject.SetActive(false);
                ShowPopTart();

                canBuySprite.SetActive(toProxy1.canBeBought);
                boughtClip.SetActive(false);
                cantBuySprite.enabled = !toProxy1.canBeBought;
                flashSprite.SetActive(false);
            }
            else
            {
                // Money branch: prices come from the store price table instead of the static text.
                canBuySprite.SetActive(false);

                priceDynamic.gameObject.SetActive(true);
                currencySprite.SetSprite("kred");

                currencySprite.gameObject.SetActive(false);
                price.gameObject.SetActive(false);

                boughtClip.SetActive(toProxy2.bought);
                // Bought or locked items disable both the collider and the button.
                bool available = !toProxy2.bought && !toProxy2.locked;
                GetComponent<Collider2D>().enabled = available;
                this.available = available;

                flashSprite.SetActive(toProxy2.isInFlash);
                // The static flash price is hidden; flashPriceDynamic shows the flash price
                // instead.
                flashPrice.gameObject.SetActive(false);

                // Each price is looked up by product id, myBuy for the normal price and myBuyFlash
                // for the flash price, and shows ?? when missing or when there is no inventory.
                if (KongregateGameObject.instance.hasMobileGameInventory)
                {
                    if (KongregateGameObject.instance.prices.ContainsKey(toProxy2.myBuy))
                        priceDynamic.text = KongregateGameObject.instance.prices[toProxy2.myBuy].ToString();
                    else
                        priceDynamic.text = "??";
                    if (KongregateGameObject.instance.prices.ContainsKey(toProxy2.myBuyFlash))
                        flashPriceDynamic.text = KongregateGameObject.instance.prices[toProxy2.myBuyFlash].ToString();
                    else
                        flashPriceDynamic.text = "??";
                }
                else
                {
                    priceDynamic.text = "??";
                    flashPriceDynamic.text = "??";
                }

                if (transform.FindChild("lockedClip") != null)
                    transform.FindChild("lockedClip").gameObject.SetActive(toProxy2.locked);
                // Re-centres the price group after its text changed.
                price.GetComponentInParent<CenterMe>().UpdateMe();
                if (shadow)
                {
                    shadow.enabled = true;
                    shadow.transform.rotation = transform.rotation;
                }

            }
        }

        // Repeats the bundle check for every path, including a flash card with no proxy.
        if (toProxy2 != null && toProxy2.myBuy == "t30_everything" && FPI.boughtAll())
        {
            Master.caller.Call("boughtAll");
            flashSprite.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the price text to UI.spacify(1) and the icon to the pop-tart currency sprite.
    /// </summary>
    private void ShowPopTart()
    {
        price.text = UI.spacify(1);
        currencySprite.SetSprite("currency_popTart_nyan_holiday");
        // CenterMe is updated only while the price is active in the hierarchy.
        if (price.gameObject.activeInHierarchy)
        {
            price.GetComponentInParent<CenterMe>().enabledTime = 3;
            price.GetComponentInParent<CenterMe>().UpdateMe();
        }
    }

    /// <summary>
    /// Does nothing when the title has no TextMesh or nothing is linked; otherwise copies the
    /// CustomColorIfForeign colour of the linked item to both the title and the description
    /// TextMesh.
    /// </summary>
    void UpdateColor2()
    {
        if (title == null || title.GetComponent<TextMesh>() == null || toProxy == null)
        {
            return;
        }
        TextMesh titleStangely = title.GetComponent<TextMesh>();
        Color titleColor = toProxy.GetComponentInChildren<CustomColorIfForeign>().color;
        description.GetComponent<TextMesh>().color = titleColor;
        titleStangely.color = titleColor;
    }

    /// <summary>
    /// Runs the stored redraw at most once per section change, then clears it.
    /// </summary>
    void FlipTransition()
    {
        if (flipAction != null)
        {
            flipAction();
            flipAction = null;
        }
    }

    protected override void CleanSelect(Boolean instant)
    {
        // Selection is ignored while control is off or while the linked money item is bought or
        // locked.
        if (!UIControl.canControl || (toProxy2 && (toProxy2.bought || toProxy2.locked)))
        {
            return;
        }
        if (Loto.pinataShown)
        {
            return;
        }
        // A configured function string takes the base button behaviour and skips forwarding.
        if (!String.IsNullOrEmpty(function))
        {
            base.CleanSelect(instant);
            return;
        }
        // Otherwise selection is forwarded by SendMessage to the linked object before the base
        // handling; with no link nothing happens.
        if (toProxy1)
        {
            toProxy1.gameObject.SendMessage("CleanSelect", instant);
            base.CleanSelect(instant);
            return;
        }
        if (toProxy2)
        {
            toProxy2.gameObject.SendMessage("CleanSelect", instant);
            base.CleanSelect(instant);
            return;
        }
    }

    internal void OnUpdateMyProxy()
    {
        if (!transitting)
        {
            // Assumes a linked ShopItem, which holds whenever the item calls back through
            // myProxy2.
            canBuySprite.SetActive(toProxy1.canBeBought);
        }
    }
}
