using System;
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;

/// <summary>
/// The game's wrapper of a GAF clip: named frame labels (labels[i] on frame labelFrames[i], with
/// an optional sound in sounds[i]) laid on the clip as frame triggers. Reaching a label plays its
/// sound and calls the label's listeners; a "stop" label stops the clip and calls
/// OnStopFromEvent.
/// </summary>
public class MovieClip : MonoBehaviour {
	public GAFMovieClip clip;
	public string[] labels = new string[0];
	public int[] labelFrames = new int[0];
	public string[] sounds = new string[0];
	public bool dontDoSounds;
	public AudioObject lastSound;
	public Action OnStopFromEvent;
	Dictionary<string, Action> listeners = new Dictionary<string, Action>();
	bool hooked;

	void Awake() {
		if (!clip) clip = GetComponentInChildren<GAFMovieClip>();
	}

	void Start() {
		Hook();
	}

	/// <summary>
	/// Lays the labels on the clip once, at the first start or goto, when they have been set.
	/// </summary>
	void Hook() {
		if (hooked) return;
		hooked = true;
		for (int i = 0; i < labels.Length; i++) {
			int label = i;
			clip.addTrigger(c => Enter(label), (uint)labelFrames[i]);
		}
	}

	public void Listen(string label, Action action) {
		Action had;
		listeners.TryGetValue(label, out had);
		listeners[label] = had + action;
	}

	public void Play() {
		clip.play();
	}

	public void Stop() {
		clip.stop();
	}

	public void gotoAndPlay(string label) {
		Hook();
		int i = Array.IndexOf(labels, label);
		if (i >= 0) clip.gotoAndPlay((uint)labelFrames[i]);
	}

	public void gotoAndStop(string label) {
		Hook();
		int i = Array.IndexOf(labels, label);
		if (i >= 0) clip.gotoAndStop((uint)labelFrames[i]);
	}

	void Enter(int i) {
		if (i < sounds.Length && !string.IsNullOrEmpty(sounds[i]) && !dontDoSounds) lastSound = AudioController.Play(sounds[i]);
		if (labels[i] == "stop") {
			clip.stop();
			if (OnStopFromEvent != null) OnStopFromEvent();
		}
		Action act;
		if (listeners.TryGetValue(labels[i], out act) && act != null) act();
	}
}
