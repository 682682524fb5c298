/*
 * Plays a short flame burst: Show activates the object, sets its sprite tall and thin, then tweens
 * it wide over 0.15s. Hide then shrinks it over 0.15s, and Hide2 deactivates it, with each tween
 * filed on the Puppet under one name-based key.
 */
using UnityEngine;
using DG.Tweening;


public class FXRocketFlame : Base {
	Puppet myPup;
	
	void Awake(){
		myPup = GetComponentInParent<Puppet>();
	}

	public void Show(){
		gameObject.SetActive(true);
		this.spr.scale = new Vector3( 0.2f, 5.0f, 1.0f);
		
		myPup.Tween( name + "scaling", spr.DOSpriteScale( 
		                                                 new Vector3(3.0f, 1.5f, 1.0f),
		                                                 0.15f
		                                                 ).SetEase(Ease.OutQuad).OnComplete( Hide ) );
	}
	
	void Hide(){
		myPup.Tween( name + "scaling", spr.DOSpriteScale( 
		                                                 new Vector3(0.3f, 0.3f, 1.0f),
		                                                 0.15f
		                                                 ).SetEase(Ease.InQuad).OnComplete( Hide2 ) );
	}

	void Hide2(){
		gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Cancels the keyed tween on the Puppet found in Awake, so a flame disabled mid-animation
	/// leaves nothing running.
	/// </summary>
	void OnDisable(){
		myPup.CancelTween( name + "scaling" );
	}
}
