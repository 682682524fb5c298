using UnityEngine;

/// <summary>
/// Moving game entity: its main update moves it by vX and vY each tick, and the FakeCollider
/// checks report touched objects to Attack.
/// </summary>
public class BasicSimpleEntity : Base {
	public float vX, vY;
	[HideInInspector] public Transform myTrans;
	[HideInInspector] public Chronos.Timeline tm;
	public bool looksStraight;

	protected virtual void Awake() {
		myTrans = transform;
		tm = time;
	}

	/// <summary>
	/// Sent by the Puppet on each spawn; registers update under "mainUpdate", the key subclasses
	/// replace or clear.
	/// </summary>
	public virtual void OnInstantiate() {
		pup.SetUpdate(update, "mainUpdate");
	}

	public virtual void update() {
		myTrans.position += new Vector3(vX, vY, 0) * GameHelper.timeTimeScale;
	}

	protected virtual void Attack(Base colliding, string colIdentity) {
	}

	/// <summary>
	/// Called by FakeCollider.CheckCollisions with the touched object; its own colIdentity is
	/// passed on.
	/// </summary>
	internal void Collide(Base colliding) {
		Attack(colliding, colliding.colIdentity);
	}
}
