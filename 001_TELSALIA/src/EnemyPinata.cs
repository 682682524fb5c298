/*
 * Pinata enemy that surges ahead with an extra speed vX2 which decays each frame. It drifts
 * vertically toward the main character and toggles a power child renderer from a saved flag. inst
 * points to the live pinata and is cleared on pool.
 */
using UnityEngine;

public class EnemyPinata : BasicEnemy {
	
	ParticleSystem pinataParticles;
	float vX2;
	
	public static BasicEnemy inst = null;
	
	protected override void Awake(){
		specialEffect = SpecialEnemyType.advertisement;
		base.Awake();
	}
	
	public override void OnInstantiate(){
		inst = this;
		pinataParticles = (ParticleSystem)trans.FindChild("pinataParticler").GetComponent<ParticleSystem>();
		pup.SetUpdate(SomehowFollowMainChar, "FollowMCSomehow");
		if ((bool)SaveObject.Get<KongStats>().sp){
			transform.FindChild("pinataPower").GetComponent<Renderer>().enabled = true;
		} else {
			transform.FindChild("pinataPower").GetComponent<Renderer>().enabled = false;
		}
		base.OnInstantiate();
	}
	
	public override void init2(float percentOne){
		base.init2(percentOne);
		// vX2 is the gap between the main character's speed and vX, plus 2.
		vX2 = MainChar.instance.generalSpeed - vX + 2;
	}
	
	public override void update(){
		base.update();
		x += vX2*GameHelper.timeTimeScale;
		float vX2copy = vX2;
			vX2 -= 0.5f;
			vX2 *= 1.03f;
			// The min makes vX2 drop by at least 0.02 per frame. For 10: 9.5 * 1.03 = 9.785 is
			// kept. For 30: 29.5 * 1.03 = 30.385 exceeds 29.98, so 29.98 is kept.
			vX2 = Mathf.Min(vX2copy - 0.02f, vX2);
		if (vX2 < 0){
			vX2 = 0;
		}
		
		if (vX + vX2 > GameHelper.instance.generalSpeed - 5){
			targetVXInScreen += 0.2f;
			vX -= 0.2f;
		}
	}
	
	void SomehowFollowMainChar(){
		// Eases y 0.5% per call toward the main character, clamped to [-225, 3000].
		y = Mathf.Clamp( Mathf.Lerp(y, MainChar.instance.y, 0.005f ), -225, 3000);
	}
	
	void OnPool(){
		inst = null;
	}
}
