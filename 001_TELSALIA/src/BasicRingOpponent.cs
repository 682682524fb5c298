/*
 * Base for ring opponents. Start registers the instance in the static inst, clears Tacorazzi.ready
 * and hooks the MovieClip's open, normal and defend events to set curStance. It can also zoom the
 * camera out and keep tween time scales in step with time.timeScale. When the opponent opens, a
 * ready Tacorazzi with paparazziPepper left switches to the paparazzi loop. GetHit plays the hit
 * animation without letting the collider jump.
 */
using UnityEngine;
using DG.Tweening;

public class BasicRingOpponent : Base {
	public float cashToGive;
	protected bool prepping = false;
	private float lTimeScale;
	[SerializeField]
	private float zoomOutAmount = 1;
	public string curStance;
	public MovieClip clip;
	public FakeCollider coll;
	public static BasicRingOpponent inst;
	public bool destroyed;
	public bool isKO;
	// Use this for initialization
	protected virtual void Start () {
		if(destroyed) {
			return;
		}
		inst = this;
		Tacorazzi.ready = false;
		coll = GetComponentInChildren<FakeCollider>();
		clip = GetComponent<MovieClip>();
		clip.dontDoSounds = true;
		// Sets a random time scale from 0 to 10, steps the clip with FakeUpdate seventeen times
		// with sounds muted, then restores the scale to 1.
		time.timeScale = Random.Range(0f, 10f);
		if(clip == null) return;
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.clip.FakeUpdate();
		clip.Listen("open", OnOpen);
		clip.Listen("normal", OnNormal);
		clip.Listen("defend", OnDefend);
		time.timeScale = 1;
		colIdentity = "opponent";
		if(zoomOutAmount < 1) ZoomOut();
		if(time != null) {
			pup.SetUpdate(updateTimeScale, "updateTimeScale", UpdatePhase.Fixed, 0);
		}
	    clip.dontDoSounds = false;
	}
	void OnDefend() {
		curStance = "defend";
	}
	protected virtual void OnNormal() {
		curStance = "normal";
	}
	void OnOpen() {
		curStance = "open";
		if(SaveObject.Get<Progress>().paparazziPepper > 0 && Tacorazzi.ready) {
			clip.gotoAndPlay("paparazziLoop");
			MainChar.instance.isPaparazzi = true;
			GameMaster.caller.Call("UseTacorazzi");
		}
	}
	private void updateTimeScale() {
		// Pushes the time scale to pup's tweens only when it has changed since the last fixed
		// update.
		if(lTimeScale != time.timeScale) {
			pup.changeTweenTimeScale(time.timeScale);
			lTimeScale = time.timeScale;
		}
	}
	public virtual void GetHit() {
		if(clip.lastSound) clip.lastSound.Stop();
		// Stores the collider's world position, then shifts the object by however far the collider
		// moved after jumping to "hit", so the hit box does not jump.
		Vector3 oldPos = coll.transform.position;
		clip.clip.settings.targetFPS = 600;
		clip.clip.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Once);
		clip.gotoAndPlay("hit");
		transform.Translate(oldPos - coll.transform.position);
	}
	void ZoomOut() {
		tk2dCamera cam = GameHelper.instance.camera.GetComponent<tk2dCamera>();
		pup.Tween("ZoomCam", DOTween.To(()=>cam.ZoomFactor, x=>cam.ZoomFactor = x, zoomOutAmount, 0.4f).SetEase(Ease.InOutBack));
	}
	void OnDestroy() {
		if(clip && clip.lastSound) clip.lastSound.Stop();
		// Clears the static reference only if it still points at this opponent.
		if(inst == this) inst = null;
	}
}
