/*
 * Startup splash. It clears Unity's Caching store, picks the 2x sprite platform on screens at
 * least 1550 wide with more than 1000 MB of memory, and sets lowMemory below 500 MB. The sprite
 * fades in over 0.2 s and out after a 1.8 s delay, and then the GAF clip plays. When the clip
 * stops, OnFinish destroys the splash, runs Master.MandatoryInitialize and shows the black page.
 */
using UnityEngine;
using DG.Tweening;

public class Stub : MonoBehaviour {

	static public bool lowMemory;

	void Start() {
		Caching.CleanCache();
		
		if (Screen.width >= 1550 && SystemInfo.systemMemorySize > 1000) {
			tk2dSystem.CurrentPlatform = "2x";
		}
		lowMemory = SystemInfo.systemMemorySize < 500;
		
		LoadAudioController.stubbing = true;
		GetComponentInChildren<GAF.Core.GAFMovieClip>().stop();
		GetComponentInChildren<GAF.Core.GAFMovieClip>().on_stop_play += OnFinish;
		
		SpriteRenderer rend = GetComponentInChildren<SpriteRenderer>();
		rend.color = new Color(1f,1f,1f,0f);
		DOTween.To(()=> rend.color, x=> rend.color = x, new Color(1f,1f,1f,1f), 0.2f);
		DOTween.To(()=> rend.color, x=> rend.color = x, new Color(1f,1f,1f,0f), 0.2f).SetDelay(1.8f).OnComplete(()=> {
			GetComponentInChildren<GAF.Core.GAFMovieClip>().play();
			AudioController.Play("jb_bumper_sfx_only");
		});
		
	}
	
	void OnFinish(GAFInternal.Core.IGAFMovieClip obj) {
		Object.Destroy(gameObject);
		Master.MandatoryInitialize();
		UI.GetPage("black").Show();
	}


}
