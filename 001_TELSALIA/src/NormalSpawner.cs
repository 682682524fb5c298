using UnityEngine;

/// <summary>
/// Spawns the run's gummies ahead of the player, every frame of the run: basic gummies and
/// police from the current SpawnInfoVO, one every gap of GameHelper.spawnDistance; the level's
/// special spawners; the ad gummy and the wrapped candy gummy on their Times timers. Nothing new
/// comes once the ending is under way.
/// </summary>
public class NormalSpawner {
	/// <summary>
	/// Speed share given to new gummies; zeroed at each launch, it climbs back to 1 in two seconds.
	/// </summary>
	public static float percentOne = 1;
	const float spawnX = 1800, groundY = -600, pairOffset = 140;
	static readonly Vector2 lowAir = new Vector2(-350, 250), highAir = new Vector2(250, 1100);

	SpawnInfoVO info;
	float beginDistance, nextSpawn;
	bool started;

	public NormalSpawner() {
		GameMaster.allPlaysPuppet.SetUpdate(update, "normalSpawner");
	}

	/// <summary>
	/// Switches to a spawn table from the given run distance on. On the first launch the
	/// tutorial starts spawning itself, through Begin2.
	/// </summary>
	public void beginSpawn(SpawnInfoVO info, float distance) {
		this.info = info;
		beginDistance = distance;
		nextSpawn = GameHelper.instance.spawnDistance;
		if (!SaveObject.Get<Progress>().firstLaunch) started = true;
	}

	public void Begin2() {
		started = true;
	}

	/// <summary>
	/// New special spawners count their gaps from the current special distance.
	/// </summary>
	public void BeginSpecialSpawns() {
		foreach (SpecialSpawner s in GameHelper.instance.currentLevel.specialSpawns) {
			s.lastSpawn = GameHelper.instance.specialSpawnDistance;
		}
	}

	/// <summary>
	/// Places a gummy at the right of the screen, xOffset further, at a height picked in
	/// height (zero for the ground), and starts it.
	/// </summary>
	public void Spawn(GameObject go, Vector2 height, float xOffset) {
		if (go == null) return;
		float y = height == Vector2.zero ? groundY : Random.Range(height.x, height.y);
		go.transform.position = new Vector3(spawnX + xOffset, y, MainChar.instance.transform.position.z - 0.6f);
		BasicEnemy enemy = go.GetComponent<BasicEnemy>();
		if (enemy != null) enemy.init2(percentOne);
	}

	/// <summary>
	/// After a special gummy, the other spawners of its kind wait a random extra part of their gap.
	/// </summary>
	public void RetardSpecialsRandom(string type, string path) {
		foreach (SpecialSpawner s in GameHelper.instance.currentLevel.specialSpawns) {
			if (s.type == type && s.path != path) {
				s.distForNextSpawn += Random.Range(0, s.spawnFrequency.x);
			}
		}
	}

	void update() {
		GameHelper gh = GameHelper.instance;
		if (gh == null) return;
		percentOne = Mathf.Min(1f, percentOne + 1f / 120f);
		if (!started || MainChar.instance.isDead || gh.isEnding) return;
		if (gh.distance >= beginDistance && gh.spawnDistance >= nextSpawn) {
			nextSpawn = gh.spawnDistance + Random.Range(info.minGap, info.maxGap);
			SpawnBasic(0);
			if (Random.value < info.pairChance) SpawnBasic(pairOffset);
		}
		foreach (SpecialSpawner s in gh.currentLevel.specialSpawns) {
			s.updateSpawn();
		}
		Progress prog = SaveObject.Get<Progress>();
		if (prog.timeAttackOpen) return;
		Times time = SaveObject.Get<Times>();
		time.adTime -= Time.deltaTime;
		time.cwTime -= Time.deltaTime;
		if (time.adTime <= 0 && prog.adGummy && EnemyPinata.inst == null) {
			// Catching it sets the long timer (MainChar.ReceiveAd); until then it comes back soon.
			Spawn(Puppet.instantiate("enemies/AdGummy"), lowAir, 0);
			GameHelper.MissedAdGummySpawnTime();
		}
		if (time.cwTime <= 0) {
			Spawn(Puppet.instantiate("enemies/CandyWrappedGummy"), Vector2.zero, 0);
			GameHelper.SetCandyWrappedGummySpawnTime();
		}
	}

	void SpawnBasic(float xOffset) {
		if (Random.value < Random.Range(info.policeMin, info.policeMax)) {
			Spawn(Puppet.instantiate("enemies/01_base/police"), Vector2.zero, xOffset);
			return;
		}
		float[] p = info.probs;
		float pick = Random.value * (p[0] + p[1] + p[2]);
		if (pick < p[0]) {
			Spawn(Puppet.instantiate("enemies/01_base/basic1"), Vector2.zero, xOffset);
		} else {
			Spawn(Puppet.instantiate("enemies/01_base/flyingBasic1"), pick < p[0] + p[1] ? lowAir : highAir, xOffset);
		}
	}
}
