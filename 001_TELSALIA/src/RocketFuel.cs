using UnityEngine;
using DG.Tweening;

/// <summary>
/// The rocket fuel helper (fairies/RocketFuel), along while the player owns fuel fajitas: on
/// "callFuel", sent after the launch, it dives into the wrestler, who takes its bonus stomps
/// (MainChar.UpdateStompsWithBonus spends the fajita).
/// </summary>
public class RocketFuel : Fairy {
	protected override void OnInstantiate() {
		base.OnInstantiate();
		pup.Listen("callFuel", OnCallFuel);
	}

	void OnCallFuel() {
		pup.SetUpdate(null, "mainUpdate");
		pup.Tween("dive", transform.DOMove(MainChar.instance.transform.position, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
			pup.Pool();
			MainChar.instance.UpdateStompsWithBonus();
		}));
	}
}
