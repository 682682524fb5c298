/*
 * Builds the mod list: one modPrefab child per entry in Mod.mods, stacked 115 units apart downward
 * (index 2 at y -230), each set up through ModEntry.
 */
using UnityEngine;

public class ListOfMods : MonoBehaviour
{
	public GameObject modPrefab;
	
	void Awake(){
		int index = -1;
		while(++index < Mod.mods.Count){
			Mod mod = Mod.mods[index];
			GameObject go = (GameObject) Instantiate(modPrefab);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, index * - 115, 0);
			go.GetComponent<ModEntry>().Setup(mod);
		}
	}
}
