using UnityEngine;
using DG.Tweening;

/// <summary>
/// The golden mole's diamond: flies to posToGo in front of the camera and pays the golden mole
/// plus numDiamonds moles.
/// </summary>
public class WormDiamond : MonoBehaviour {
	public int numDiamonds;
	public Vector2 posToGo;

	public void Go() {
		transform.parent = GameHelper.instance.camera.transform;
		Vector3 p = posToGo;
		p.z = 300;
		GetComponent<Puppet>().Tween("MoveCenter", transform.DOLocalMove(p, 0.7f).SetEase(Ease.OutBack).OnComplete(Pay));
	}

	void Pay() {
		MainChar.instance.receiveGolds(GummyStats.goldenMoleCash + numDiamonds * GummyStats.moleCash, transform, false, true);
		GetComponent<Puppet>().Pool();
	}
}
