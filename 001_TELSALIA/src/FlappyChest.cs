using UnityEngine;

/// <summary>
/// The flappy mini-game's chest: it flies ahead of the wrestler at a random height and then
/// drifts back; catching it wins the game (chest cash), letting it pass ends the game without.
/// </summary>
public class FlappyChest : BasicEnemy {
	Vector3 pos;
	float height;
	int life;

	public override void OnInstantiate() {
		base.OnInstantiate();
		doesntGiveMoney = true;
		isGroundEnemy = false;
		life = 0;
		pup.Listen("ClearFlappyGame", pup.Pool);
	}

	/// <summary>
	/// Keeps its own world position, so the level container it is put in does not carry it.
	/// </summary>
	public override void update() {
		if (life++ == 0) {
			pos = transform.position;
			height = Random.Range(0f, 1400f);
		}
		Vector3 hero = MainChar.instance.transform.position;
		float ahead = life < 150 ? 700 : 700 - (life - 150) * 5;
		pos.x += (hero.x + ahead - pos.x) * 0.05f;
		pos.y += (height + Mathf.Sin(life * 0.08f) * 60 - pos.y) * 0.05f;
		transform.position = pos;
		if (pos.x < hero.x - 600) {
			GameMaster.caller.Call("FinishFlappyGame");
			pup.Pool();
		}
	}

	public override void getSmashed() {
		die();
	}

	/// <summary>
	/// Blasts do not open the chest; only catching it does.
	/// </summary>
	public override void getExploded(bool byCotton = false, bool sustain = false, bool isBoulder = false) {
	}

	/// <summary>
	/// It leaves from the wrestler, so it can be caught only once it comes back (after 150 ticks).
	/// </summary>
	public override void die() {
		if (isDead || life < 150) return;
		MainChar.instance.currentState.Success();
		MainChar.instance.receiveCashChest(this, GummyStats.flappyChestCash, Vector3.zero);
		base.die();
		GameMaster.caller.Call("FinishFlappyGame");
	}
}
