/*
 * Text popup that scales its text from 0.1 to 1 with a bounce in 0.1s. After a 0.3s delay it
 * slides 700 units left over 0.6s and returns to the pool. It is mirrored on a reversed screen.
 */
using UnityEngine;
using DG.Tweening;

public class Popup: MonoBehaviour {	
	public string text{
		set{
			tM.text=value;
		}
	}
	tk2dTextMesh tM;
	Puppet pup;
	void Awake(){
		tM=GetComponentInChildren<tk2dTextMesh>();
		pup=GetComponent<Puppet>();
	}
	void OnInstantiate(){
		tM.scale=new Vector3(.1f,.1f,1f);
		pup.Tween("move",tM.DOScale(new Vector3(1,1,1),.1f).SetEase(Ease.OutBounce,3f).OnComplete(PopPhase2));
		if(GameHelper.instance.reverseScreen){
			transform.localScale=new Vector3(-1,1,1);
		}
	}
	void PopPhase2(){
		pup.Tween("move",transform.DOMoveX(transform.position.x-7*100,.6f).SetEase(Ease.InOutQuad).SetDelay(.3f).OnComplete(pup.Pool));
	}

}
