/*
 * Gummy victim knocked loose from an enemy, which flies under simple gravity until destroyed or
 * turned back into an enemy. Start2 and SendFlying launch it: they register update plus the
 * gravity and drag step updateF and enable the collider only after a delay. StartInBall instead
 * keeps it parked with no main update, copying colour and pool path from its source enemy. die
 * spawns a coloured splurt, plays a squash sound that fades with distance and pools the victim.
 * RevertToEnemy spawns an enemy from the remembered pool path in its place.
 */
using UnityEngine;

public class EnemyVictim : BasicSimpleEntity {
	/// <summary>
	/// Whether smashing it boosts the main character. It is false after StartInBall and becomes
	/// true again 12 after SendFlying.
	/// </summary>
	bool boostUp;

	public Color splurtColor;
	
	FakeCollider col;
	
	int vR;
	
	/// <summary>
	/// Set by Start2 so a later OnInstantiate does not clear the update it registered.
	/// </summary>
	bool starting2;
	public int enemyPriority;
	
	/// <summary>
	/// The pool path RevertToEnemy instantiates. StartInBall copies it from the source enemy, and
	/// Start2 resets it to the basic enemy.
	/// </summary>
	string enemPoolPath;
	
	/// <summary>
	/// Makes the gummyVictimKilled mission call happen at most once per spawn.
	/// </summary>
	bool victimed;
	
	protected override void Awake(){
		col = GetComponent<FakeCollider>();
		base.Awake();
	}
	
	public override void OnInstantiate(){
		base.OnInstantiate();
		boostUp = true;
		col.enabled = false;
		if (!starting2)
			pup.SetUpdate (null, "mainUpdate");
		victimed = false;
	}
	
	internal void StartInBall(BasicEnemy enem = null){
		// A null enemy only parks the victim, leaving colours, path and priority untouched.
		if (enem == null){
			pup.SetUpdate (null, "mainUpdate");
			starting2 = false;
			col.enabled = false;
			return;
		} else {
            enemPoolPath = enem.gameObject.GetComponent<Puppet>().poolPath;
        }
			
		starting2 = false;
		enemyPriority = 3;
		
		tk2dSprite sprr = enem.GetComponent<tk2dSprite>();
		if (sprr)
			spr.color = sprr.color;
		
		splurtColor = enem.splurtColor;
			
		pup.SetUpdate (null, "mainUpdate");
		col.enabled = false;
		boostUp = false;
	}
	
	public void Start2(bool onDoor = false, bool barrel = false, bool pogo = false, bool genie = false){
		starting2 = true;
		col.enabled = false;
		
		SendFlying (genie);
		
		// Default launch speeds are generalSpeed plus -2 to 29 horizontally and 15–44 vertically.
		// The barrel, pogo and genie flags replace them, checked in that order. These values also
		// override those SendFlying just set.
		vX = GameHelper.instance.generalSpeed + UnityEngine.Random.Range(-2, 30);
		vY = UnityEngine.Random.Range(15, 45);
		vR = UnityEngine.Random.Range(-7, 7);
		
		if (barrel){
			vX = GameHelper.instance.generalSpeed + UnityEngine.Random.Range(15, 25);
			vY = UnityEngine.Random.Range(25, 35);
			
		} else if (pogo){
			vX = GameHelper.instance.generalSpeed + UnityEngine.Random.Range(5, 9);
			vY = UnityEngine.Random.Range(11, 17);
			
		} else if (genie){
			vX = GameHelper.instance.generalSpeed + UnityEngine.Random.Range(10, 13);
			vY = UnityEngine.Random.Range(34, 40);
		}
		
		enemPoolPath = "enemies/01_base/basic1";
		
		if (onDoor){
			// A door hit dies immediately instead of flying.
			die(true);
		} else {
			pup.SetUpdate (update, "mainUpdate");
		}
	}
	
	internal void SendFlying(bool isGenie = false){
		int howMuch = 10;
		// The collider delay is 10, or 20 for a genie launch.
		if (isGenie) howMuch = 20;
		
		col.enabled = false;
		// The Vector3 becomes a Vector2 and drops z. Offsets are x in [-12, 58) and y in [-18,
		// 34).
		Vector2 randomPos = new Vector3 (UnityEngine.Random.Range(-12,58), UnityEngine.Random.Range(-18,34));
		vY = MainChar.instance.vY + randomPos.y;
		vR = UnityEngine.Random.Range(-3,3);
		vX = GameHelper.instance.generalSpeed + randomPos.x;
		
		pup.SetUpdate (update, "mainUpdate");
		pup.SetUpdate (updateF, "mainUpdate2", UpdatePhase.Update);
		pup.WaitToDo( () => { col.enabled = true;}, howMuch);
		pup.WaitToDo( () => { boostUp = true;}, 12);
	}
	
	void updateF(){
		// Gravity is 0.85 while rising and 0.7 while falling. Horizontal drag of 0.3 stops once vX
		// is 0.3 or less.
		if (vY > 0)
			vY -= 0.85f;
		else 
			vY -= 0.7f;
		if (vX > 0.3f)
			vX -= 0.3f;
	}
	
	public override void update(){
		base.update();
		x -= GameHelper.instance.generalSpeed * GameHelper.timeTimeScale;
		// Ground impact below -575 counts only after the collider is enabled, so a freshly
		// launched victim can pass through.
		if (y < -575 && col.enabled){
			vY = Mathf.Abs(vY*0.35f);
			vX *= 0.88f;
			die(false);
		}
		
		// Pooled once it reaches x -1000.
		if (x <= -1000){
			pup.Pool();
		}
		transform.Rotate(0,0,vR);
	}
	
	internal void GetSmashed(){
		die (false, false, true);
		// The boosts apply only when boostUp is set, after the victim has already been destroyed.
		if (boostUp) {
			MainChar.instance.receiveVerticalBoost(2, 12, false, false, 0.2f);
			MainChar.instance.receiveHorizontalBoost(1, 0.5f);
			MainChar.instance.receiveStompBoost(0.1f);
		}
	}
	
	public void die(bool onDoor = false, bool exploded = false, bool onChar = false ){
		ParticleSystem gummyParts;
		if (onDoor){
			// A door death pools silently when the victim is more than 800 above or below the main
			// character, or the character is more than 200 past it.
			if (Mathf.Abs(y - MainChar.instance.y) > 800 || MainChar.instance.x > x + 200){
				pup.Pool();
				return;
			}
			gummyParts = Puppet.instantiate("MainCharEffects/EnemySplurtDoor", transform.position+new Vector3(0,10,20), null).GetComponent<ParticleSystem>();
			
			var collll = gummyParts.collision;
			collll.bounce = new ParticleSystem.MinMaxCurve(0.8f);
			collll.dampen = new ParticleSystem.MinMaxCurve(0.1f);
			// The door splurt bounces high at first, and the delayed call swaps to low bounce and
			// high dampening after 25.
			gummyParts.GetComponent<Puppet>().WaitToDo(()=>{
				collll.bounce = new ParticleSystem.MinMaxCurve(0.1f);
				collll.dampen = new ParticleSystem.MinMaxCurve(0.8f);
			}, 25);
		} else {
			gummyParts = Puppet.instantiate("MainCharEffects/EnemyExplosionSplurt", transform.position+new Vector3(0,10,20), null).GetComponent<ParticleSystem>();
		}
		
		gummyParts.startColor = splurtColor * new Color(1,1,1,0.8f);
		
		AudioObject audGummy = AudioController.Play("gummy_squash");
		// Volume scales by clamp01(2 - distance / 1200). It is full up to 1200 units, 0.5 at 1800
		// and silent from 2400.
		if (audGummy != null) audGummy.volume *= Mathf.Clamp01( 2-(transform.position - MainChar.instance.transform.position).magnitude/1200f);

		gummyParts.transform.parent = transform.parent;
		
		if (onDoor) gummyParts.GetComponent<EnemySplurt>().vX = 0;
		else if (MainChar.instance.touchedEnemy == this){
			MainChar.instance.SplurtMe(gummyParts.startColor, gummyParts.transform.position);
		}
				
		// An exploded death adds a second splurt, and the onChar branch then uses this newer
		// effect.
		if (exploded) {
			gummyParts = Puppet.instantiate("MainCharEffects/EnemyExplosionSplurt", transform.position+new Vector3(0,10,20), null).GetComponent<ParticleSystem>();
			gummyParts.startColor = splurtColor * new Color(1,1,1,0.8f);
			gummyParts.transform.parent = transform.parent;
		}

		if (onChar){
			MainChar.instance.SplurtMe(gummyParts.startColor, gummyParts.transform.position);
			if (!victimed) MissionMaster2.Call("gummyVictimKilled");
			victimed = true;
		}
		
		pup.Pool();
	}
	
	internal BasicEnemy RevertToEnemy(bool forHook = false){
		// The new enemy takes the sprite's position, the victim's rotation and the victim's sprite
		// colour. The victim is pooled after that.
		BasicEnemy enem = Puppet.instantiate(enemPoolPath, null).GetComponent<BasicEnemy>();
		enem.transform.position = spr.transform.position;
		enem.transform.rotation = transform.rotation;
		if (forHook){
			enem.getHooked();
			if (!victimed) MissionMaster2.Call("gummyVictimKilled");
			victimed = true;
		}
		tk2dSprite enemsprite = enem.GetComponentInChildren<tk2dSprite>();
		if (enemsprite != null)
			enemsprite.color = spr.color;
		
		pup.Pool();
		return enem;
	}
}
