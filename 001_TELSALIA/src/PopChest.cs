/*
 * Points chest popup. It scales in when instantiated. On ChestGoToCenter it moves to target and
 * then doubles the shown points. On closePopups it shrinks toward the money display and destroys
 * itself. The flags make each event act only once, and OnDestroy removes both listeners.
 */
using UnityEngine;
using DG.Tweening;

public class PopChest : Base
{
	public Vector3 target;
	long _pts;
	public long pts{
		set{
			_pts=value;
			GetComponentInChildren<tk2dTextMesh>().text=UI.spacify(value);
		}
	}
	bool goingToCenter;
	bool closing;
	void OnInstantiate(){
		goingToCenter=false;
		closing=false;
		transform.localScale=new Vector3(0,0,0);
		transform.DOScale(1,.3f).SetEase(Ease.OutBack);
		Master.caller.Listen("closePopups",OnClosePopups);
		Master.caller.Listen("ChestGoToCenter",OnCenterPopups);
	}

	private void OnCenterPopups(){
		if(goingToCenter){return;}
		goingToCenter=true;
		transform.DOMove(target,.3f).SetEase(Ease.InQuart).OnComplete(BoostPoints);
	}
	void BoostPoints(){
		// Doubles the stored value and updates the text; for example, 150 becomes 300.
		pts=_pts*2;
		transform.DOScale(2,.3f).SetEase(Ease.OutElastic);
	}
	void Close2(){
		if(closing){return;}
		closing=true;
		transform.DOScale(0,.3f).SetEase(Ease.InQuart).OnComplete(delegate() {
			Destroy(gameObject);
		});
	}
	void OnClosePopups(){
		if(closing){return;}
		closing=true;
		transform.DOScale(.5f,.5f).SetEase(Ease.InBack).OnComplete(delegate() {
			Destroy(gameObject);
		});
		Vector3 target=UI.Get("money").transform.position;
		// The local target shadows the field, and copying z means only x and y move.
		target.z=transform.position.z;
		transform.DOMove(target,.5f).SetEase(Ease.InQuad);
	}	
	void OnDestroy(){
		Master.caller.CancelListen("closePopups",OnClosePopups);
		Master.caller.CancelListen("ChestGoToCenter",OnCenterPopups);
	}

}
