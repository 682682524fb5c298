/*
 * Each update moves the particle right at a frame-rate-scaled speed, and up by a quarter of its
 * gap below MainChar, at least 2.
 */
using UnityEngine;

public class PinataParticleExplposion : FeatherParticleExplosion
{
	public override void update ()
	{	
		transform.Translate( 4*Time.smoothDeltaTime*60*pup.time.timeScale, Mathf.Max(2,(MainChar.instance.transform.position.y-transform.position.y)*.25f),0);
		base.update ();
	}

	protected override void explode2 ()
	{
		isFeather=true;
		base.explode2 ();
	}
}
