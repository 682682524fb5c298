using UnityEngine;

/// <summary>
/// Speed lines: its child sprites show above minSpeed and sweep left with the run's speed,
/// wrapping round to a new height on the right.
/// </summary>
public class SpeedLinesGen : MonoBehaviour {
	public float minSpeed = 60;
	public float width = 3000;
	Renderer[] lines;

	void Awake() {
		lines = GetComponentsInChildren<Renderer>();
	}

	void Update() {
		float s = GameHelper.instance != null ? GameHelper.instance.generalSpeed : 0;
		foreach (Renderer r in lines) {
			r.enabled = s > minSpeed;
			Vector3 p = r.transform.localPosition;
			p.x -= s * 2 * GameHelper.timeTimeScale;
			if (p.x < -width / 2) {
				p.x += width;
				p.y = Random.Range(-700f, 700f);
			}
			r.transform.localPosition = p;
		}
	}

	void OnDisable() {
		foreach (Renderer r in lines) r.enabled = false;
	}
}
