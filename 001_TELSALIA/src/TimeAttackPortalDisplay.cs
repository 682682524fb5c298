/*
 * Shows or hides a scroll banner. Awake caches the child parts, hides them, and after a wait of 2
 * opens them instantly if the save has timeAttackOpen set. Enable unrolls the banner over 0.25 s
 * by moving scrollTop up while the top clip grows from 0 to 1. Disable reverses both and
 * deactivates the child once the move completes.
 */
using UnityEngine;
using DG.Tweening;

public class TimeAttackPortalDisplay : MonoBehaviour {

	GameObject	myChild;
	Transform	scrollTop;
	tk2dClippedSprite	banner;
	Vector3		origPos;
	Tweener		twe;
	tk2dTextMesh		text;

	void Awake() {
		myChild = transform.GetChild(0).gameObject;
		scrollTop = myChild.transform.FindChild("banner/scrollTop");
		banner = myChild.transform.FindChild("banner").GetComponent<tk2dClippedSprite>();
		text = GetComponentInChildren<tk2dTextMesh>();

		// The rolled-up position; EnableInstant uses the same x and z with y 466.413 for the open
		// one.
		origPos = new Vector3(9.177368f,-422f,-0.1f);
		DisableInstant();
		
		PuppetMaster.WaitToDo(delegate{
			if (SaveObject.Get<Progress>().timeAttackOpen) {
				EnableInstant();
			}	
		}, 2);
	}

	void DisableInstant() {
		myChild.SetActive(false);
	}
	
	internal void Enable() {	
		EnableInstant();
		// During the unroll, the text comes back only after a wait of 3.
		text.gameObject.SetActive(false);
		PuppetMaster.WaitToDo(delegate{			
			text.gameObject.SetActive(true);
		}, 3);
		scrollTop.localPosition = origPos;
		banner.clipTopRight = new Vector2 (1f,0f);
		scrollTop.DOLocalMoveY(466.413f, 0.25f);
		banner.DOClipTop(1f, 0.25f);
		
	}

	void EnableInstant() {
		text.gameObject.SetActive(true);
		scrollTop.localPosition = new Vector3(9.177368f,466.413f,-0.1f);		
		banner.clipTopRight = new Vector2 (1f,1f);
		myChild.SetActive(true);
	}

	
	internal void Disable() {
		PuppetMaster.WaitToDo(delegate{			
			text.gameObject.SetActive(false);
		}, 8);
		scrollTop.DOLocalMoveY(origPos.y, 0.25f).OnComplete(delegate{
			DisableInstant();	
		}).SetEase(Ease.OutSine);
		
		banner.DOClipTop(0f, 0.25f).SetEase(Ease.OutSine);
	}
	
	void OnDisable() {
		if (twe!=null) {
			twe.Kill();
		}
	}
}
