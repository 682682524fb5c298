/*
 * Runs a bonus barrel that drifts left with the level speed, falls, bounces on a floor at y -570
 * while spinning, and returns itself to the pool once it passes x -1000. update handles scrolling,
 * bouncing, rotation and collisions. update2 applies gravity and eases vX toward the main
 * character's speed. Three pup events switch the landed and launched flags that change both of
 * them. OnInstantiate must run first: it resets the flags, subscribes to the events and registers
 * both updates.
 */
using UnityEngine;

public class BarrelBonus : BasicSimpleEntity {
	private bool launched = false;
	public bool launched2 = false;
	public bool lastBarrel = false;
	private bool landed = false;
	public float vR = 0;
	protected override void Awake() {
		base.Awake();
	}
	// Use this for initialization
	#region main
	
	// Update is called once per frame
	public override void update () {
		base.update();
		x -= GameHelper.instance.generalSpeed * GameHelper.timeTimeScale;
		//Y
		if(y < -570 && vY <0) {
			y = -570;
			vX *=0.9f;
			vX -= 25;
			if(vX < -10) vX= -10;
			vR *= Random.Range(-0.5f, -1.5f);
			if(vR > 300) vR = 300; else if(vR < -300) vR = -300;
			vY+= Random.Range(-5,25);
			if(!landed)
				vY = Mathf.Abs(vY) * 0.7f;
			else 
				vY = Mathf.Abs(vY) * 0.8f;
			landed = true;
		}
		// destroy when not visible
		if(x<=-1000) GetDestroyed();
		//rotation
		myTrans.Rotate(new Vector3(0,0,vR));
		col.CheckCollisions();
	}
	private void update2() {
		//y velo
		if(!landed) {
			vY -= 0.4f;
			if(vY<0) vY*=0.98f;
		} else {
			vY--;
		}
		float prevSpeedY = vY;
		// While launched, vY is held at zero every tick, so the barrel hangs at its height until
		// UnfreezeBarrelY clears the flag.
		if(launched) {
			vY = 0;
		}
		//speed up thing
		if(!launched && !landed) vX += (vX * 24 + MainChar.instance.generalSpeed) / 25f - vX;
	}
	public void GetDestroyed() {
		pup.Pool();
	}
	#endregion
	#region initializer
	public override void OnInstantiate() {
		pup.Listen("UnfreezeBarrelY", onUnfreezeBarrelY);
		pup.Listen("LaunchFromBarrel", onLaunch);
		pup.Listen("UnBarrel", onUnBarrel);
		launched2 = false;
		landed = false;
		lastBarrel = false;
		launched = false;
		// The collider stays off for a short WaitToDo delay of 15, so a fresh barrel cannot hit
		// anything at once.
		col.enabled = false;
		pup.WaitToDo(()=>{col.enabled = true;}, 15);
		base.OnInstantiate();
		// Clears the base "mainUpdate" slot and runs this class's two updates in the Late and
		// Update phases instead.
		pup.SetUpdate(null, "mainUpdate", UpdatePhase.Fixed, 0);
		pup.SetUpdate(update, "mainUpdateBARREL", UpdatePhase.Late, 2);
		pup.SetUpdate(update2, "mainUpdateBARREL2", UpdatePhase.Update, 2);
	}
	void onUnBarrel() {
		landed = true;
	}
	void onLaunch() {
		launched = true;
	}
	void onUnfreezeBarrelY() {
		launched = false;
	}
	void OnFinishState() {
		GetDestroyed();
	}
	void OnPool() {
		GetComponent<Renderer>().enabled = true;
	}
	public void dieForNothing() {
		GameHelper.instance.spawnParticles(this, "enemies/02_particles/BarrelSinglePart", 0, 0, 0);
		Puppet.instantiate("MainCharEffects/ExplosionBig", transform.position + new Vector3(0,0,-30)).GetComponent<Explosion>().init2();//pop / explosion
		GetDestroyed();
	}
	#endregion
	#region collisions
	
	/// <summary>
	/// A barrel kills any BasicEnemy or EnemyVictim it touches before the base attack handling
	/// runs.
	/// </summary>
	protected override void Attack(Base colliding, string colIdentity) {
		if(colliding is BasicEnemy)
			(colliding as BasicEnemy).dieForNothing2();
		if(colliding is EnemyVictim)
			(colliding as EnemyVictim).die();
		base.Attack(colliding, colIdentity);
		
	}
	#endregion
}
