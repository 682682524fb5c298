/*
 * Returns this object to its pool when the child clip raises critFinished.
 */
using UnityEngine;

public class PoolOnceFinished : MonoBehaviour
{
	void Awake(){
		GetComponentInChildren<MovieClip>().Listen("critFinished",OnCritFinished);
	}
	void OnCritFinished(){
		GetComponent<Puppet>().Pool();
	}

}
