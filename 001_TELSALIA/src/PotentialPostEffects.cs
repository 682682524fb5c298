/*
 * Adds a CameraPostEffectShader for each active mod key, using the material at that key's index,
 * so both arrays must align.
 */
using UnityEngine;

public class PotentialPostEffects : MonoBehaviour
{
	public Material [] allMaterials;
	public string [] modKeys;
	void Awake(){
		for(int i=modKeys.Length;i-->0;){
			string key=modKeys[i];
			if(SaveObject.Get<Progress>().activeMods.Contains(key)){
				CameraPostEffectShader ce=gameObject.AddComponent<CameraPostEffectShader>();
				ce.material=allMaterials[i];
			}
		}
	}
}
