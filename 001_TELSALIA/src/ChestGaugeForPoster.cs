/*
 * Every frame, sizes a 13-high gauge to the chest's fill: the fraction of chestMax times 170 wide,
 * never narrower than 13. The gauge is hidden at 1% or less, or when chestMax isn't positive.
 */
using UnityEngine;

public class ChestGaugeForPoster : MonoBehaviour
{
    private tk2dSlicedSprite gauge;
    private Renderer gaugeRend;

    void Awake()
    {
        gauge = GetComponentInChildren<tk2dSlicedSprite>();
        gaugeRend = gauge.GetComponent<Renderer>();
    }

    void Update()
    {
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
                // Example: 500 of 2000 gold is 0.25, so the gauge is 42.5 wide.
                gauge.dimensions = new Vector2(Mathf.Max(13, amount * 170), 13);
            }
        }
        else
        {
            gaugeRend.enabled = false;
        }
    }
}
