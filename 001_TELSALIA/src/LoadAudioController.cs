/*
 * Instantiates the AudioController resource once per run: the first Awake sets the static loaded
 * flag and creates it; every instance, and any made while stubbing, then destroys itself.
 */
using UnityEngine;

public class LoadAudioController : MonoBehaviour
{
	public static bool loaded;
	static ResourceRequest req;
	
	public static bool stubbing;
	
	bool isDestroyed;
	
	void Awake(){
		if(stubbing){
			isDestroyed = true;
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		
		if(!loaded){
			loaded = true;
			Instantiate(Resources.Load("AudioController"));
			Destroy(gameObject);
			return;
		}
		
		isDestroyed = true;
		Destroy(gameObject);
	}
}
