/*
 * Shows the chest model for the saved chest level and plays its opening, coin spray and payout.
 * "openChests" runs GiveMoney, which freezes UI control and starts the open animation. The clip's
 * "open" event then calls spawnCurrency, which sprays coin sprites and schedules CloseChest,
 * GiveMoneyPhase2 and GiveTheMoney with delays that grow with the coin count. A secondary instance
 * acts only when the saved bc flag is set and shows a silhouette otherwise. Only the primary
 * instance closes popups, awards the gold and restores UI control.
 */
using UnityEngine;

public class ChestMaster : MonoBehaviour
{
    public bool isSecondary;

    public Transform center;
    public GameObject[] allChests;

    private MovieClip currentClip;

    private Transform leftSpawn;
    private Transform rightSpawn;
    private Transform popPoint;

    private float toShow;
    private Transform shadow;

    void Awake()
    {
        Master.caller.Listen("openChests", GiveMoney);
        Master.caller.Listen("updateUpgradeChest", UpgradeToNextChest);
        if (isSecondary) Master.caller.Listen("UpdateHasDoubleChestStatus", OnUpdateChestDouble); 
    }

    /// <summary>
    /// Once the flag is on, a silhouetted secondary chest switches to its normal idle.
    /// </summary>
    void OnUpdateChestDouble()
    {
        if (!(bool)SaveObject.Get<KongStats>().bc)
            return;

        if (currentClip != null)
            currentClip.gotoAndPlay("idle");
    }

    public void ShowCurrentChest()
    {
        if (currentClip != null) Destroy(currentClip.gameObject);
        // Levels 0 and 1 show no chest; level 2 maps to allChests[0].
        if ((int)SaveObject.Get<Progress>().chestLevel > 1)
        {
            ShowChest((int)SaveObject.Get<Progress>().chestLevel - 2);
        }
    }


    public void ShowChest(int chest)
    {
        // Builds a new instance on every call; ShowCurrentChest destroys the previous clip before
        // calling this.
        var newChest = (GameObject)Instantiate(allChests[chest]);

        newChest.transform.parent = transform;
        newChest.transform.localPosition = new Vector3();

        currentClip = newChest.GetComponent<MovieClip>();


        if (isSecondary && !(bool)SaveObject.Get<KongStats>().bc)
        {            
            currentClip.gotoAndPlay("idleSilhouette");
            currentClip.transform.localPosition = new Vector3(0, 0, 220);
        }
        else {
            currentClip.gotoAndPlay("idle");
        }

        // The clip's animation events drive the sequence: "open" starts the coin spray, and
        // "upgrade" swaps in the next chest partway through the fade.
        currentClip.Listen("open", spawnCurrency);
        currentClip.Listen("upgrade", OnNextChest);

        leftSpawn = currentClip.transform.FindChild("leftSpawn");
        rightSpawn = currentClip.transform.FindChild("rightSpawn");
        popPoint = currentClip.transform.FindChild("popPoint");

        shadow = currentClip.transform.FindChild("2_13");
    }

    /// <summary>
    /// With no chest shown, or on an inactive secondary, the new chest is shown directly. Otherwise
    /// the fade to white ends in the clip's "upgrade" event, which runs OnNextChest.
    /// </summary>
    public void UpgradeToNextChest()
    {
        if ((isSecondary && !(bool)SaveObject.Get<KongStats>().bc) || currentClip == null)
        {
            ShowCurrentChest();
            return;
        }
        currentClip.gotoAndPlay("fadeToWhite");
    }
    public void OnNextChest()
    {
        ShowCurrentChest();
        currentClip.gotoAndPlay("fadeFromWhite");
    }

    public void GiveMoney()
    {
        if (isSecondary && !(bool)SaveObject.Get<KongStats>().bc) return; 

        UIControl.canControl = false;

        // spawnCurrency and GiveMoneyPhase2 read toShow later, so it has to be set before the open
        // animation fires its event.
        toShow = (long)SaveObject.Get<Progress>().goldsInChest;

        // With doubleChest the shown amount doubles and the ShaderForChest page appears after 15;
        // GiveMoneyPhase2 hides it again.
        if (FPI.inst.doubleChest)
        {
            toShow = (long)SaveObject.Get<Progress>().goldsInChest * 2;
            currentClip.gotoAndPlay("openX2");
            PuppetMaster.WaitToDo(() =>
            {
                UI.GetPage("ShaderForChest", true).Show(false, false);
            }, 15, "shadeChests");
        }
        else
        {
            currentClip.gotoAndPlay("openNormal");
        }
    }

    private void spawnCurrency()
    {
        float needToShow = toShow;

        float needToShowToLoop = needToShow;

        int limitDown = (int)(FieldStats._groundGummyMoney[0] * 0.8f);
        int limitDown1 = (int)(FieldStats._groundGummyMoney[1] * 0.9f);
        int limitDown2 = (int)(FieldStats._groundGummyMoney[2] * 1.05f);
        int limitDown3 = (int)(FieldStats._groundGummyMoney[3] * 1.25f);
        int limitDown4 = (int)(FieldStats._groundGummyMoney[4] * 1.5f);
        int limitDown6 = (int)(FieldStats._groundGummyMoney[6] * 1.8f);
        int limitDown8 = (int)(FieldStats._groundGummyMoney[8] * 2.15f);

        // Caps the spray at 120 coins. The cap also ends the loop if the remaining amount never
        // reaches zero, for example when a denomination truncates to 0.
        int MAX = 120;
        CurrencyForChest money = null;
        GameObject moneyObj;

        int id = 0;
        while (MAX-- > 0 && needToShow > 0)
        {
            moneyObj = Puppet.instantiate("MainCharEffects/currencyInterface", Vector3.Lerp(leftSpawn.position, rightSpawn.position, UnityEngine.Random.value));
            money = moneyObj.GetComponent<CurrencyForChest>();
            // Each test divides the remaining amount by a fresh integer from 10 to 29 and compares
            // the result with a threshold, largest first. Large remainders therefore mostly spawn
            // big coins, and small ones fall through to smaller sprites. Example: with 1000 left
            // and every threshold above 100, all tests fail and currency_000 is spawned.
            if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown8)
            {
                needToShow -= limitDown8;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_006");
            }
            else if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown4)
            {
                needToShow -= limitDown6;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_005");
            }
            else if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown3)
            {
                needToShow -= limitDown4;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_004");
            }
            else if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown2)
            {
                needToShow -= limitDown3;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_003");
            }
            else if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown1)
            {
                needToShow -= limitDown2;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_002");
            }
            else if (needToShow / UnityEngine.Random.Range(10, 30) > limitDown)
            {
                needToShow -= limitDown1;
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_001");
            }
            else
            {
                moneyObj.GetComponent<tk2dSprite>().SetSprite("currency_000");
                needToShow -= limitDown;
            }

            // id numbers the coins and also sets the timing below. With 50 coins the chest closes
            // at 51 and phase two runs at 70. The payout follows at 110, or at 170 when bc is set.
            id++;

            money.target = popPoint;
            money.init2(id);

            moneyObj.transform.parent = transform;
        }

        PuppetMaster.WaitToDo(CloseChest, id+1);
        PuppetMaster.WaitToDo(GiveMoneyPhase2, id+20);
        
        if ((bool)SaveObject.Get<KongStats>().bc)
        {
            PuppetMaster.WaitToDo(MoneyPopPointsDouble, id + 60);
            PuppetMaster.WaitToDo(GiveTheMoney, id + 120);
        }
        else
        {
            PuppetMaster.WaitToDo(GiveTheMoney, id + 60);
        }
    }

    void CloseChest()
    {
        if (FPI.inst.doubleChest)
            currentClip.gotoAndPlay("closeX2");
        else
            currentClip.gotoAndPlay("closeNormal");
    }

    /// <summary>
    /// Only the primary instance awards the chest gold and hands control back.
    /// </summary>
    void GiveTheMoney()
    {
        if (!isSecondary)
        {
            Master.caller.Call("closePopups");
            FPI.inst.GetChestMoney2(null);
            UIControl.canControl = true;
        }
    }

    void MoneyPopPointsDouble()
    {
        if (!isSecondary)
            Master.caller.Call("ChestGoToCenter");
    }

    void GiveMoneyPhase2()
    {
        if (!isSecondary)
        {
            Master.caller.Call("GoToPoint");
        }

        PuppetMaster.WaitToDo(() =>
        {
            UI.GetPage("ShaderForChest", true).Hide(false, false);
        }, 15, "shadeChests");

        // The pop shows the integer part of toShow and is aimed at center's position.
        var pop = ((GameObject)(Puppet.instantiate("ui/pop_chest", popPoint.position, null))).GetComponent<PopChest>();

        pop.pts = (int)toShow;
        pop.target = center.position;
    }


    void OnEnable()
    {
        ShowCurrentChest();
    }

    void LateUpdate()
    {
        // Forces the chest's shadow child back to z 220 every frame.
        if (shadow == null) return;

        Vector3 pos = shadow.localPosition;
        pos.z = 220;
        shadow.localPosition = pos;
    }

    /// <summary>
    /// Destroying the clip here pairs with OnEnable's rebuild, so each enable shows a fresh chest
    /// for the current level.
    /// </summary>
    void OnDisable()
    {
        if (currentClip == null) return;

        Destroy(currentClip.gameObject);
        currentClip = null;
    }
}
