/*
 * Cash pickup on a door. When touched, it spawns a cash bag whose amount depends on the step, or
 * on the rift level, then plays an explosion, carves a radius of 160 around itself without slowing
 * the character, and destroys itself; touchedAlready makes repeat touches do nothing.
 */
using UnityEngine;

public class CashInDoor : MonoBehaviour {
	bool touchedAlready;
	public bool touchMe;
	/// <summary>
	/// Step captured at Awake.
	/// </summary>
	int rl;

	void Awake() {
		rl = GameHelper.instance.currentStep;
	}

	void Touched() {
		if (touchedAlready) {
			return;
		}
		touchedAlready = true;

		if (GameHelper.instance.riftLevel == 0) {
			// Only steps 0 to 4 pay; other steps spawn no bag.
			switch (rl) {
				case 0:
					receiveCashBagDoor(transform, 250);
					break;
				case 1:
					receiveCashBagDoor(transform, 1300);
					break;
				case 2:
					receiveCashBagDoor(transform, 8000);
					break;
				case 3:
					receiveCashBagDoor(transform, 40000);
					break;
				case 4:
					receiveCashBagDoor(transform, 200000);
					break;
			}
		} else {
			int cash = 0;
			if (GameHelper.instance.riftLevel == 1) {
				cash = 800000;
			}
			if (GameHelper.instance.riftLevel == 2) {
				cash = 1250000;
			}
			if (GameHelper.instance.riftLevel == 3) {
				cash = 3500000;
			}
			if (GameHelper.instance.riftLevel == 4) {
				cash = 7500000;
			}
			if (GameHelper.instance.riftLevel == 5) {
				cash = 15000000;
			}
			if (GameHelper.instance.riftLevel == 6) {
				cash = 27500000;
			}
			if (GameHelper.instance.riftLevel == 7) {
				cash = 50000000;
			}
			if (GameHelper.instance.riftLevel == 8) {
				cash = 75000000;
			}
			// Each level past 8 adds 2000000; level 10 gives 79000000, which is halved to 39500000
			// below.
			if (GameHelper.instance.riftLevel > 8) {
				cash = 75000000 + 2000000 * (GameHelper.instance.riftLevel - 8);
			}
			receiveCashBagDoor(transform, cash / 2);
		}
		
		Puppet.instantiate("MainCharEffects/ExplosionSoft", transform.position + new Vector3(0, 0, -30), null).GetComponent<Explosion>().init2(1f);
		CakePartManager.currentManager.touchChar = false;
		// A full-chance carve also runs the pickup check, so nearby pickups can be collected in a
		// chain.
		CakePartManager.currentManager.VerifyDistanceSections(transform.position,160);
		Destroy(gameObject);
	}

	void TouchedByChar() {
		Touched();
	}

	private void receiveCashBagDoor(Transform trans, float money) {
		CashBag cashBag;
		cashBag = Puppet.instantiate("MainCharEffects/CashBagDoor", trans.position, null).GetComponent<CashBag>();
		cashBag.money = money;
	}
}
