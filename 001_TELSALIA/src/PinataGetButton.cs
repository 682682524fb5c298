/*
 * Button that opens the timed pinata. It shows a locked state below chest level 2. Otherwise it
 * swaps between ready and not-ready clips as the pinata timer updates. On selection it routes to a
 * popup, the pinata screen, or a direct no-ad path.
 */
using UnityEngine;
using System;

public class PinataGetButton : UIButton
{
	public tk2dTextMesh timeText;

	public GameObject readyClip, notReadyClip;
	public GameObject notEnoughContent;
	public GameObject normalContent;
	public GameObject buttonContent;

	bool wasReady;


	protected override void Awake2()
	{
		base.Awake2();
		Master.caller.Listen<float>("UpdatePinataTime", OnPinataUpdate);
		Master.caller.Listen("updateUpgradeChest", OnEnable);
		readyClip.SetActive(false);
		notReadyClip.SetActive(true);
		// The content objects are moved under the button's parent. They remain separate from the
		// button's own transform but are still switched on and off by OnEnable.
		normalContent.transform.parent = transform.parent;
		notEnoughContent.transform.parent = transform.parent;
	}

	void OnEnable()
	{
		// Chest levels 0 and 1 show only the "not enough" content; this also reruns on
		// "updateUpgradeChest".
		if((int) SaveObject.Get<Progress>().chestLevel < 2)
		{
			normalContent.SetActive(false);
			buttonContent.SetActive(false);
			notEnoughContent.SetActive(true);
		}
		else
		{
			normalContent.SetActive(true);
			notEnoughContent.SetActive(false);
			buttonContent.SetActive(true);
		}
		checkIfReady(true);
	}

	/// <summary>
	/// wasReady records the last state shown, so timer updates change the clips only when readiness
	/// flips. doitAnyway forces a refresh, as OnEnable does.
	/// </summary>
	private void checkIfReady(bool doitAnyway)
	{
		if(SaveObject.Get<Times>().pinataReady)
		{
			if(!wasReady || doitAnyway)
			{
				readyClip.SetActive(true);
				notReadyClip.SetActive(false);
				wasReady = true;
				available = true;
			}
		}
		else if(wasReady || doitAnyway)
		{
			readyClip.SetActive(false);
			notReadyClip.SetActive(true);
			wasReady = false;
			available = false;
		}
	}

	private void OnPinataUpdate(float time)
	{
		if((int) SaveObject.Get<Progress>().chestLevel < 2)
		{
			timeText.text = "--:--";
			return;
		}

		timeText.text = UI.TimifyHours((int)time);
		checkIfReady(false);
	}

	override protected void CleanSelect(bool instant)
	{
		base.CleanSelect(instant);

		// Locked, ready and not-ready cases each lead somewhere different. When the na flag is
		// set, the ready case calls ThreePinatasNoAd instead of showing the timed pinata page.
		if((int) SaveObject.Get<Progress>().chestLevel < 2)
		{
			UI.GetPage("pop_pinataUnavailable").Show(false, false);
		}
		else if(SaveObject.Get<Times>().pinataReady)
		{	
			if(SaveObject.Get<KongStats>().na)
			{
				FPI.inst.ThreePinatasNoAd();
			}
			else
			{
				UI.PreloadPage("sc_BuyWithMoney");
				UI.GetPage("sc_timedPinatas").Show(false, false);

				UI.Get<ProxyForMoneyShop>("buySuperPinata").updateFlash("t12_superpinatas");
			}
			FPI.inst.SendPushNotification();
		}
		else
		{
			UI.GetPage("pop_pinataUnavailableTime").Show(false, false);
		}
	}
}
