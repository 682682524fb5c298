/*
 * A Puck whose front clipped sprite changes color with its fill state, and which can hold one
 * bomb. Becoming full either snaps to the full color or, when not instant, plays a refill sound,
 * reports a mission call and tweens to that color. Losing full cancels that tween, applies the
 * empty color and detonates any held bomb. Bombs appear only on full pucks that have none, and are
 * pooled on disappear.
 */
using UnityEngine;
using DG.Tweening;

public class StompPuck : Puck {
	tk2dBaseSprite frontSprite;
	public bool isFajita;
	bool isFull;
	GameObject myBomb;
	public override void init () {
		frontSprite = GetComponentInChildren<tk2dClippedSprite>();
		base.init();
	}
	protected override void showFull(bool instant){
		Color color = isFajita ? new Color(117/255f, 190/255f, 242/255f) : new Color(1, 208/255f, 34/255f);
		if(!instant){
			frontSprite.color = Color.white;
			AudioController.Play("BB3_SFX_Rocket_Meter_Refill");
			MissionMaster2.Call("rocketSlamRefill");
			// The key is built from the instance id so unFull can cancel this same tween.
			GameMaster.allPlaysPuppet.Tween(gameObject.GetInstanceID().ToString() + "color", frontSprite.DOSpriteColor(color, 0.3f).SetEase(Ease.InSine));	
		} else {
			frontSprite.color = color;
		}
		isFull = true;

	}
	protected override void unFull(){
		GameMaster.allPlaysPuppet.CancelTween(gameObject.GetInstanceID().ToString() + "color");
		if(isFajita){
			frontSprite.color = new Color(67/255f, 107/255f, 135/255f);
		} else {
			frontSprite.color = new Color(243/255f, 41/255f, 70/255f);
		}
		
		isFull = false;
		if(myBomb!=null){
			myBomb.GetComponent<BombForCakesplosion>().GoExplode();
			myBomb = null;
		}
	}
	public void OnDisappearBomb(){
		if(myBomb!=null){
			myBomb.GetComponent<Puppet>().Pool();
			myBomb = null;
		}
		
	}
	public void OnAppearBomb( int wait ){
		if(isFull && myBomb==null){
			myBomb = Puppet.instantiate("MainCharEffects/StompInDoorBomb", frontSprite.GetComponent<Renderer>().bounds.center + new Vector3(0,0,-3));
			myBomb.transform.parent = transform;
			myBomb.GetComponent<BombForCakesplosion>().appear(wait);
		}
	}
}
