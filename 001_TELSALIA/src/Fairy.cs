using UnityEngine;

/// <summary>
/// A helper that floats after the wrestler (or after toFollow): a spring of strength followForce
/// and damping followFrict pulls it dist behind and above the target, bobbing by floatMult. At the
/// launch it is flung along with the wrestler (launched) until it starts to fall.
/// </summary>
public class Fairy : BasicSimpleEntity {
	public Transform toFollow;
	public float followForce = 0.05f, followFrict = 0.8f, dist = 100, floatMult = 1;
	public bool launched;
	float bob;

	/// <summary>
	/// Re-declared protected because Pinata and Tacorazzi override it so.
	/// </summary>
	protected new virtual void OnInstantiate() {
		base.OnInstantiate();
		launched = false;
		if (MainChar.instance) toFollow = MainChar.instance.transform;
		pup.Listen("LaunchBegin", OnLaunch);
		pup.Listen("destroyFairies", OnDestroyFairies);
	}

	protected virtual void OnLaunch() {
		launched = true;
		if (MainChar.instance) {
			vX = MainChar.instance.vX;
			vY = MainChar.instance.vY;
		}
	}

	public override void update() {
		FollowBurrito();
	}

	protected virtual void FollowBurrito() {
		if (launched) {
			vY -= 1;
			launched = vY > 0;
		} else if (toFollow) {
			bob += 0.05f;
			Vector3 target = toFollow.position + new Vector3(-dist, dist * 0.5f + Mathf.Sin(bob) * 20 * floatMult, 0);
			vX = (vX + (target.x - x) * followForce) * followFrict;
			vY = (vY + (target.y - y) * followForce) * followFrict;
		}
		base.update();
	}

	protected virtual void OnDestroyFairies() {
		pup.Pool();
	}
}
