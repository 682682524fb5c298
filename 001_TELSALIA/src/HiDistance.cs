using UnityEngine;
using DG.Tweening;

/// <summary>
/// A distance sign in the level: the best distance, a given distance, a new record dropping in,
/// or a friend's score with face.
/// </summary>
public class HiDistance : MonoBehaviour {
	public void ShowRecord() {
		Progress p = SaveObject.Get<Progress>();
		float best = GameHelper.instance.riftLevel > 0 ? p.bestDistanceRift - p.bestDistanceCumulated : p.bestDistance;
		ShowDistance((int)(best * 0.01f));
	}

	public void ShowDistance(int distance) {
		Show(UI.spacify(distance));
	}

	/// <summary>
	/// Spawned above the wrestler; falls onto the ground line.
	/// </summary>
	public void ShowNewRecord() {
		ShowRecord();
		GetComponent<Puppet>().Tween("drop", transform.DOLocalMoveY(-606, 0.6f).SetEase(Ease.OutBounce));
	}

	public void ShowEntry(FacebookEntry entry) {
		Show(entry.name + " " + UI.spacify(entry.scoreInt));
		SpriteRenderer face = GetComponentInChildren<SpriteRenderer>();
		if (face) entry.ShowFace(face);
	}

	void Show(string text) {
		tk2dTextMesh field = GetComponentInChildren<tk2dTextMesh>();
		if (field) field.text = text;
	}
}
