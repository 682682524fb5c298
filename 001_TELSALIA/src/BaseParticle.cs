using UnityEngine;

/// <summary>
/// A scripted debris particle: moves by vX against the run's speed and by vY under the pull fY,
/// spins by vR, and switches itself off once out of play.
/// </summary>
public class BaseParticle : MonoBehaviour {
	public float vX, vY, vR, fY = 1, frictX = 1;
	[HideInInspector] public Transform trans, par;
	Vector3 start;

	public virtual void Awake() {
		trans = transform;
		par = trans.parent;
		start = trans.localPosition;
	}

	void Update() {
		update();
	}

	public virtual void update() {
		if (isOut) {
			enabled = false;
			return;
		}
		trans.position += new Vector3(vX - GameHelper.instance.generalSpeed, vY, 0) * GameHelper.timeTimeScale;
		vY -= fY;
		vX *= frictX;
		trans.Rotate(0, 0, vR);
	}

	/// <summary>
	/// Puts the particle back at its place in the explosion before a new burst.
	/// </summary>
	public virtual void begin() {
		trans.parent = par;
		trans.localPosition = start;
	}

	public virtual bool isOut {
		get { return false; }
	}
}
