/*
 * Flappy enemy whose sparkle particle child is hidden in Awake, on spawn and on pool. It is
 * switched on only by a named delayed call after each spawn.
 */
using UnityEngine;

public class EnemyFlappy : BasicEnemy {
	
	GameObject wizParticlesCont;
	
	protected override void Awake(){
		specialEffect = SpecialEnemyType.flappy;
		wizParticlesCont = (GameObject)trans.FindChild("sparkleWizardParticler").gameObject;
		wizParticlesCont.SetActive(false);
		base.Awake();
	}
	
	public override void OnInstantiate(){
		wizParticlesCont.SetActive(false);
		pup.WaitToDo( ()=> {
			wizParticlesCont.SetActive(true);
		}, 1, "WaitTillParticlesWizStart");
		base.OnInstantiate();
	}
	
	void OnPool(){
		wizParticlesCont.SetActive(false);
	}
}
