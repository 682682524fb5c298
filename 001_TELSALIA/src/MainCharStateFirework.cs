/*
 * Drives a firework ascent. vF starts at 7.3 + 2.4 × (balloon / 7) and is added to vY each update
 * while losing 0.3. At balloon 7 that is 9.7, or about 32 updates of push. Once vF reaches 0, vY
 * is damped 10 percent per update until it is 0.1 or less, and then the special quits. Clicking
 * while stomping interrupts it, and OnFinish then skips the explosion and vertical boost. Door
 * mode ends the ascent at once with a stronger forced launch.
 */
using UnityEngine;

public class MainCharStateFirework : MainCharState {
	float vF;
	bool interrupt;
	GameObject smoke;
	float normalizeFireworkLevel;
	private AudioObject aud;

	public override void OnStart() {
		MissionMaster2.Call("inFlare");
		myChar.StopStomping ();
		StopControlFor (3);
		aud = AudioController.Play("BB3_SFX_Firework_Ascension");
		base.OnStart ();
		normalizeFireworkLevel = ((int)SaveObject.Get<Progress> ().balloon) / 7f;
		myChar.vY = Mathf.Max (myChar.vY, 35);
		myChar.vY *= 0.25f;
		vF = 7.3f+2.4f*normalizeFireworkLevel;
		smoke = Puppet.instantiate ("MainCharEffects/BoucaneFirework");
		smoke.transform.parent = myChar.transform.FindChild ("AnchorFireworkBoucane").transform;
		smoke.transform.localPosition = Vector3.zero;
		interrupt = false;
		myChar.transform.rotation = new Quaternion ();
		AudioController.Play("BB3_SFX_Firework_Ascension");
		myChar.playAnim ("firework", true);
		// Stops stomping again one tick later and replays the firework animation one tick after
		// that. Both waits share the bruteForcing key that OnFinish cancels.
		pup.WaitToDo (()=> {
			myChar.StopStomping ();
			pup.WaitToDo (()=> {
				myChar.playAnim ("firework", true);
			}, 1, "bruteForcing");
		}, 1, "bruteForcing");
	}
	public override void OnClick() {
		base.OnClick ();
		if (myChar.stomping) {
			MissionMaster2.Call ("stompOffTeddyFlare");
			interrupt = true;
			myChar.QuitSpecial();
		}
	}
	public override void OnFinish() {

		if (interrupt) {
			Puppet.instantiate ("enemies/02_particles/fireworkAlone", myChar.transform.position + new Vector3 (0, 0, -20));
			receiveHorizontalBoost( GummyStats.fireworkHorizontal , 0.5f , true);
			// The smoke object is pooled 50 ticks after the finish in both branches.
			pup.WaitToDo (smoke.GetComponent<Puppet>().Pool, 50);
		}else {
			Puppet.instantiate ("MainCharEffects/ExplosionFirework", myChar.transform.position).GetComponent<Explosion> ().init2 (1);
			GameHelper.instance.spawnParticles (myChar, "enemies/02_particles/FireworkPart", 4, 60, -5, 25, true);
			receiveVerticalBoost (GummyStats.fireworkVertical, Random.Range (13, 15), false, true);
			receiveHorizontalBoost( GummyStats.fireworkHorizontal , 0.5f , true);
			GameHelper.instance.shaker.Shake (0.2f, new Vector2 (30, 30), 20, 90);
			pup.WaitToDo (smoke.GetComponent<Puppet>().Pool, 50);
			AudioController.Play("BB3_SFX_Firework_Explosion");

		}
		if (aud != null)
			aud.Stop();
		pup.CancelWaitToDo("bruteForcing");
		pup.CancelWaitToDo ("finishFirework");
		smoke.GetComponent<ParticlePuppet> ().Stop (smoke.GetComponent<ParticleSystem> ());
	}
	void Finish() {
		myChar.QuitSpecial();
	}
	public override void OnLandOnGummy (BasicEnemy enem) {
	}
	public override void OnUpdate() {
		base.OnUpdate ();
		myChar.vY += vF;
		vF -= 0.3f;
		if (vF < 0) {
			vF = 0;
			myChar.vY =  myChar.vY * (0.9f);
			if (myChar.vY <= 0.1f)
				Finish ();
		}
		if (myChar.inDoorMode){
			// In door mode the vertical boost scales with the level, up to 2.25 times
			// fireworkVertical at balloon 7.
			myChar.vY = 20+15f*normalizeFireworkLevel;
			receiveVerticalBoost (GummyStats.fireworkVertical+GummyStats.fireworkVertical*1.25f*normalizeFireworkLevel, Random.Range (13, 15), false, true);
			receiveHorizontalBoost( GummyStats.fireworkHorizontal , 0.5f , true);
			Finish();
		}
	}
	public override void OnDoor()
	{
		base.OnDoor();
	}
}
