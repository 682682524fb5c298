/*
 * Escalator enemy that spawns a staircase of follower enemies when it spawns. Each follower is
 * placed further right and higher than the last and linked back to this leader. Leader and
 * followers pick a random costume, play it after a short delay and shed speed until near the
 * general speed. Pooling them left of -200 reports a miss.
 */
using UnityEngine;

public class EnemyEscalator : BasicEnemy {
	[SerializeField]bool isSingle;
	
	protected override void Awake(){
		specialEffect = SpecialEnemyType.goodPolice;
		base.Awake();
	}
	
	public override void OnInstantiate(){
		// Costume index is 0, 1 or 2. It also selects the stomp particle prefab in die.
		goodPoliceCostume = (int)(UnityEngine.Random.value*3);
		pup.WaitToDo(()=>{
			anim.Play(goodPoliceCostume.ToString());
		}, 1);

        float x = 	this.x;
		float y = 	this.y;
		
		int i = GummyStats.corruptedCop;
		if (isSingle) i = 1;
		// Pre-decrement spawns corruptedCop - 1 followers. For example, 3 gives two, and isSingle
		// or a value of 1 gives none. Offsets accumulate, so each step is 650–899 right and
		// 225–424 up from the previous one.
		while (--i > 0){
            x += UnityEngine.Random.Range(650, 900);
			y += UnityEngine.Random.Range(225, 425);

            // The z is 0.6 less than the main character's.
            GameObject gun = Puppet.instantiate("enemies/EscalatorSingleEnemy", new Vector3(x, y, MainChar.instance.transform.position.z - 0.6f), null);
            EnemyEscalatorIndividual started = gun.GetComponent<EnemyEscalatorIndividual>();
			started.leftMost = this;
			started.init2(1);
			started.vX = this.vX;
		}
		
		base.OnInstantiate();
	}
	
	public override void die(){
		vY = MainChar.instance.vY;
		GameHelper.instance.spawnParticles(this, "enemies/02_particles/StompRegenPart_0" + goodPoliceCostume.ToString(), 0, 0, 6, -16);
		base.die ();
		caught2 = true;
	}
	
	protected override void GiveSpecial(){
		base.GiveSpecial();
		MainChar.instance.EnterSpecial(this);
	}
	
	void OnPool(){
		if (x < -200){
            MissionMaster2.Call ("wannabearMissed");
		}
	}
	
	public override void update(){
		base.update ();
		// While faster than generalSpeed - 9, it moves 0.2 per frame from vX into
		// targetVXInScreen.
		if (vX > GameHelper.instance.generalSpeed - 9){
			targetVXInScreen += 0.2f;
			vX -= 0.2f;
		}
	}
	
	public override void init2(float percentOne){
		base.init2(percentOne);
		//Horizontal
		vX = GameHelper.instance.generalSpeed - 12;
		targetVXInScreen = speedInScreen;
	}
}
