// Replaces the GAF Flash-animation player (GAF.Core, GAFInternal.Core): a movie clip that steps through a plain count of frames at its fps (by default one second's worth), with play, stop, goto, frame triggers and on_stop_play.
using System;
using System.Collections.Generic;
using UnityEngine;
using GAFInternal.Core;

namespace GAFInternal.Core
{
	public interface IGAFMovieClip { }
	public enum GAFWrapMode { Once, Loop }

	// the colour an animation multiplies into (Key) and adds to (Value) its parts
	public class GAFTransform : MonoBehaviour
	{
		public KeyValuePair<Color, Color> localColorData = new KeyValuePair<Color, Color>(Color.white, Color.clear);
	}
}

namespace GAF.Core
{
	[Serializable]
	public class GAFAnimationClipSettings
	{
		public uint targetFPS = 30;
	}

	// plays from frame 1 on its own; a Once clip stops on its last frame, which fires on_stop_play (as stop() does while playing)
	public class GAFMovieClip : MonoBehaviour, IGAFMovieClip
	{
		public GAFAnimationClipSettings settings = new GAFAnimationClipSettings();
		public uint framesCount = 30;
		public event Action<IGAFMovieClip> on_stop_play;
		readonly Dictionary<uint, Action<IGAFMovieClip>> triggers = new Dictionary<uint, Action<IGAFMovieClip>>();
		GAFWrapMode wrapMode;
		bool playing = true;
		uint frame = 1;
		float time;

		void Update() { OnUpdate(Time.deltaTime); }

		public void OnUpdate(float deltaTime)
		{
			if (!playing) return;
			time += deltaTime;
			float step = 1f / Math.Max(1u, settings.targetFPS);
			while (playing && time >= step)
			{
				time -= step;
				if (frame < framesCount) Show(frame + 1);
				else if (wrapMode == GAFWrapMode.Loop) Show(1);
				else { time = 0; stop(); }
			}
		}
		// one frame's step at the pace of this object's Timeline
		public void FakeUpdate()
		{
			Chronos.Timeline tl = GetComponentInParent<Chronos.Timeline>();
			OnUpdate((tl ? tl.timeScale : 1) / Math.Max(1u, settings.targetFPS));
		}

		public void play()
		{
			if (wrapMode == GAFWrapMode.Once && frame >= framesCount) Show(1);
			playing = true;
		}
		public void stop()
		{
			if (!playing) return;
			playing = false;
			if (on_stop_play != null) on_stop_play(this);
		}
		public void gotoAndPlay(uint frameNumber)
		{
			time = 0;
			Show(frameNumber);
			playing = true;
		}
		public void gotoAndStop(uint frameNumber)
		{
			Show(frameNumber);
			stop();
		}
		public uint getCurrentFrameNumber() { return frame; }
		public void setAnimationWrapMode(GAFWrapMode mode) { wrapMode = mode; }
		public void addTrigger(Action<IGAFMovieClip> callback, uint frameNumber)
		{
			Action<IGAFMovieClip> had;
			triggers.TryGetValue(frameNumber, out had);
			triggers[frameNumber] = had + callback;
		}

		void Show(uint f)
		{
			frame = Math.Min(Math.Max(f, 1u), Math.Max(framesCount, 1u));
			Action<IGAFMovieClip> a;
			if (triggers.TryGetValue(frame, out a) && a != null) a(this);
		}
	}
}
