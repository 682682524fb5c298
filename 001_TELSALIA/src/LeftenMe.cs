/*
 * Keeps the combined horizontal extent of all child renderers aligned on its left edge: each
 * LateUpdate, when the rotation has not changed since the previous frame, it measures the
 * renderers' min and max x relative to its own position and shifts localPosition.x from its start
 * value by the left edge.
 */
using UnityEngine;

public class LeftenMe : MonoBehaviour
{
	void Awake(){
		allRenderers = GetComponentsInChildren<Renderer>();
		originalX = transform.localPosition.x;
	}
	
	Renderer[] allRenderers;
	float originalX;
	Vector2 lbds;
	Quaternion lRot;
	
	void LateUpdate(){
		var newRot = transform.rotation;
		if(lRot==newRot){
			var bds = GetBounds();
			// Changes with a squared size of 3 or less are ignored to avoid small jitter.
			if((bds - lbds).sqrMagnitude > 3){
				lbds = bds;
				var newPos = transform.localPosition;
				newPos.x = originalX;
				// A left edge 25 units left of the pivot gives bds.x -25, so x becomes originalX +
				// 25.
				newPos.x -= bds.x;
				transform.localPosition = newPos;
			}
		}
		lRot = newRot;
	}
	
	Vector2 GetBounds(){
		try{
			float minX = 10000, maxX = -10000;
			if(allRenderers.Length == 0) allRenderers = GetComponentsInChildren<Renderer>();
			if(allRenderers.Length == 0) return lbds;
			int index = allRenderers.Length;
			while(index-->0){
				minX = Mathf.Min(allRenderers[index].bounds.min.x, minX);
				maxX = Mathf.Max(allRenderers[index].bounds.max.x, maxX);
			}
			return new Vector2(minX - transform.position.x, maxX - transform.position.x);
		}catch{
			allRenderers = GetComponentsInChildren<Renderer>();
			return GetBounds();
		}
	}
}
