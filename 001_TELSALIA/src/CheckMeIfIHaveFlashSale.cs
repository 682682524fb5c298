/*
 * Shows a sale highlight on a shop control when the page it checks is on sale. Awake collects the
 * purchase ids of every buy button on that page, inactive ones included. Each enable compares
 * those ids with the saved current sale, and on a match it selects this control and shows the
 * flash. The "sc_BuyWithMoneySection4" page is decided by the holiday and sale flags instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckMeIfIHaveFlashSale : MonoBehaviour
{
    [SerializeField]
    private UIPage pageToCheck;

    GameObject myFlash;

    List<string> myItems = new List<string>();
    private bool alreadySent;

    void Awake()
    {
        myFlash = transform.FindChild("myFlash").gameObject;

        var buys = pageToCheck.GetComponentsInChildren<BuyWithMoneyButton>(true);

        int i = buys.Length;
        while (i-- > 0) myItems.Add(buys[i].myBuy);

        myFlash.SetActive(false);
    }
    void OnEnable()
    {
        if (pageToCheck.name == "sc_BuyWithMoneySection4")
        {
            Debug.Log(name + "  " + Master.isHolidayEvent + " || " + Master.isSale);
            if (Master.isHolidayEvent || (Master.isSale && !FPI.boughtAll()))
            {
                alreadySent = true;
                myFlash.SetActive(true);
            }
            else
            {
                myFlash.SetActive(false);
            }
            return;
        }

        // When no sale is recorded, the flash keeps its current state: hidden since Awake, unless
        // an earlier enable showed it.
        if (!SaveObject.Get<Progress>().wasInSale) return;
        if (myItems.Contains(SaveObject.Get<Progress>().currentSale) && SaveObject.Get<Progress>().currentSale != null)
        {
            alreadySent = true;
            SendMessage("Select", true);
            myFlash.SetActive(true);
        }
        else
        {
            myFlash.SetActive(false);
        }
    }
}
