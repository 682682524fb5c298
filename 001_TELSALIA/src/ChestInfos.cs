/*
 * Displays the chest's current gold, its maximum and a fill gauge, refreshed only when
 * "UpdateChestMoney" is called. "openChests" sets the current amount to 0 and blocks refreshes
 * until "ResetChests" allows them again.
 */
using UnityEngine;

public class ChestInfos : MonoBehaviour {

    private tk2dSlicedSprite gauge;
    private Renderer gaugeRend;

    private tk2dTextMesh curMoneyText;
    private tk2dTextMesh totMoneyText;

    void Awake()
    {
        Master.caller.Listen("openChests", ZeroDeactivate);
        Master.caller.Listen("ResetChests", Reactivate);
        Master.caller.Listen("UpdateChestMoney", OnChestUpdate);

        gauge = transform.FindChild("gaugeBG/gauge").GetComponent<tk2dSlicedSprite>();

        curMoneyText = transform.FindChild("chestMoneyField").GetComponent<tk2dTextMesh>();
        totMoneyText = transform.FindChild("chestTotalMoneyField").GetComponent<tk2dTextMesh>();
        
        gaugeRend = gauge.GetComponent<Renderer>();

        // Moves the gauge background out from under this object so it becomes this object's
        // sibling.
        gauge.transform.parent.parent = transform.parent;
    }

    bool canUpdate = true;

    void Reactivate()
    {
        canUpdate = true;
    }
    void ZeroDeactivate()
    {
        curMoneyText.text = "0";
        canUpdate = false;
    }

    void OnChestUpdate()
    {
        if (!canUpdate) return;

        // Negative saved gold is clamped and shows as 0.
        curMoneyText.text = UI.spacify(Mathf.RoundToInt(Mathf.Max((long)SaveObject.Get<Progress>().goldsInChest, 0f)));
        totMoneyText.text = UI.spacify(Mathf.RoundToInt(RealTimeClock.chestMax));

        if (RealTimeClock.chestMax > 0)
        {
            float amount = (long)SaveObject.Get<Progress>().goldsInChest / (float)RealTimeClock.chestMax;

            if (amount <= 0.01f)
            {
                gaugeRend.enabled = false;
            }
            else
            {
                gaugeRend.enabled = true;
                // The gauge follows the poster gauge's rule but is 375 wide when full, so 750 of
                // 1500 gives 187.5.
                gauge.dimensions = new Vector2(Mathf.Max(13, amount * 375), 13);
            }
        }
        else
        {
            gaugeRend.enabled = false;
        }

    }
}
