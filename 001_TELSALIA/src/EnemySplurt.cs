using UnityEngine;

/// <summary>
/// Gummy splatter left on the ground: it slides forward at vX against the world scroll and is
/// pooled once off screen on the left. A splurt on a door gets vX 0 and scrolls with it.
/// </summary>
public class EnemySplurt : MonoBehaviour {
	public float vX = 8;

	void Update() {
		transform.position += new Vector3((vX - GameHelper.instance.generalSpeed) * GameHelper.timeTimeScale, 0, 0);
		if (transform.position.x < -1500) GetComponent<Puppet>().Pool();
	}
}
