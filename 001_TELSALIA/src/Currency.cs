using UnityEngine;

/// <summary>
/// A coin: bursts out (wider with spreadWide), then homes on its target, the wrestler by default,
/// and pays its pts on arrival.
/// </summary>
public class Currency : MonoBehaviour {
	public float pts;
	public bool spreadWide;
	public Transform target;
	Vector3 v;
	int wait, life;
	bool flying;

	/// <summary>
	/// Starts the flight; the coin waits delay ticks before homing.
	/// </summary>
	public void init2(int delay = 0) {
		float burst = spreadWide ? 25 : 10;
		v = new Vector3(Random.Range(-burst, burst), Random.Range(0, burst * 1.5f), 0);
		wait = delay;
		life = 0;
		flying = true;
	}

	void Update() {
		if (!flying || wait-- > 0) return;
		Transform t = target ? target : MainChar.instance ? MainChar.instance.transform : null;
		if (!t) {
			falseFinish();
			return;
		}
		Vector3 d = t.position - transform.position;
		d.z = 0;
		v = (v + d * 0.04f) * 0.85f;
		transform.position += v;
		if (d.sqrMagnitude < 60 * 60 || ++life > 90) falseFinish();
	}

	/// <summary>
	/// Ends the flight at once as if the coin had arrived; the debrief does this to every coin
	/// still flying so its money counts.
	/// </summary>
	public void falseFinish() {
		if (!flying) return;
		flying = false;
		arrive();
		GetComponent<Puppet>().Pool();
	}

	protected virtual void arrive() {
		if (MainChar.instance) MainChar.instance.onCurrencyAtChar(pts);
	}
}
