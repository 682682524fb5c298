using UnityEngine;
using DG.Tweening;

/// <summary>
/// The chili bomb helper (fairies/ChiliBomb), along while the player owns chili bombs: it answers
/// "isThereAChiliHere", and on "useBomb" dives at the fallen wrestler and blows him back up
/// (MainChar.EndChili spends the bomb).
/// </summary>
public class ChiliBomb : Fairy {
	bool used;

	protected override void OnInstantiate() {
		base.OnInstantiate();
		used = false;
		GameMaster.caller.ListenEcho("isThereAChiliHere", () => this && !used);
		pup.Listen("useBomb", OnUseBomb);
	}

	void OnUseBomb() {
		used = true;
		pup.SetUpdate(null, "mainUpdate");
		pup.Tween("dive", transform.DOMove(MainChar.instance.transform.position, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
			pup.Pool();
			MainChar.instance.EndChili();
		}));
	}
}
