// Replaces DOTween (DG.Tweening): tweens, sequences, eases, their settings and controls, advanced each frame by a hidden updater object on the engine's frame loop (Time.deltaTime times each tween's timeScale).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce }
	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	public abstract class Tween
	{
		public float timeScale = 1;
		internal float duration, delay, waited, pos, overshoot = 1.70158f;
		internal int loops = 1, loop;
		internal bool playing = true, backwards, autoKill = true, active = true, started, complete, nested;
		internal Ease ease = Ease.OutQuad;
		internal UnityEngine.Object target;
		internal TweenCallback onComplete, onUpdate, onKill, onRewind;

		internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
		internal virtual void Startup() { }
		// t: time inside the current loop
		internal abstract void Apply(float t);
		internal virtual void Wrap() { }
		internal float Eased(float f) { return DOTween.Evaluate(ease, f, overshoot); }

		internal void Tick(float dt)
		{
			dt *= backwards ? -timeScale : timeScale;
			if (waited < delay && dt > 0)
			{
				waited += dt;
				if (waited < delay) return;
				dt = waited - delay;
				waited = delay;
			}
			MoveTo(pos + dt, true);
		}

		// update: moved by the frame loop (completion then auto-kills, reaching the start backwards rewinds)
		internal void MoveTo(float to, bool update)
		{
			if (!started) { started = true; Startup(); }
			float full = Full;
			to = to < 0 ? 0 : to > full ? full : to;
			int n = to >= full ? loops - 1 : duration > 0 ? (int)(to / duration) : 0;
			if (n > loop) { Apply(duration); Wrap(); }
			loop = n;
			pos = to;
			Apply(to - n * duration);
			if (onUpdate != null) onUpdate();
			bool was = complete;
			complete = to >= full;
			if (complete && !was)
			{
				playing = false;
				if (onComplete != null) onComplete();
				if (update && autoKill) this.Kill();
			}
			else if (update && backwards && to <= 0)
			{
				playing = false;
				if (onRewind != null) onRewind();
			}
		}
	}

	public class Tweener : Tween
	{
		readonly Action startup;
		readonly Action<float> set;
		internal Tweener(float duration, UnityEngine.Object target, Action startup, Action<float> set)
		{
			this.duration = duration;
			this.target = target;
			this.startup = startup;
			this.set = set;
		}
		internal override void Startup() { startup(); }
		internal override void Apply(float t) { set(Eased(duration > 0 ? t / duration : 1)); }
	}

	public sealed class Sequence : Tween
	{
		internal readonly List<Tween> items = new List<Tween>();
		internal readonly List<float> at = new List<float>();
		internal Sequence() { ease = Ease.Linear; }

		internal override void Apply(float t)
		{
			if (ease != Ease.Linear && duration > 0) t = Eased(t / duration) * duration;
			for (int i = 0; i < items.Count; i++)
			{
				Tween c = items[i];
				float local = t - at[i];
				if (local < 0 || (c.complete && local >= c.Full)) continue;
				c.MoveTo(local, false);
			}
		}
		internal override void Wrap()
		{
			foreach (Tween c in items) { c.pos = 0; c.loop = 0; c.complete = false; }
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent updater;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float a = 0;
			return Add(new Tweener(duration, null, () => a = getter(), f => setter(a + (endValue - a) * f)));
		}
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			int a = 0;
			return Add(new Tweener(duration, null, () => a = getter(), f => setter((int)Math.Round(a + (endValue - a) * (double)f))));
		}
		public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
		{
			long a = 0;
			return Add(new Tweener(duration, null, () => a = getter(), f => setter((long)Math.Round(a + (endValue - a) * (double)f))));
		}
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 a = Vector3.zero;
			return Add(new Tweener(duration, null, () => a = getter(), f => setter(a + (endValue - a) * f)));
		}
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color a = Color.white, e = endValue;
			return Add(new Tweener(duration, null, () => a = getter(),
				f => setter(new Color(a.r + (e.r - a.r) * f, a.g + (e.g - a.g) * f, a.b + (e.b - a.b) * f, a.a + (e.a - a.a) * f))));
		}
		public static Sequence Sequence() { return Add(new Sequence()); }

		internal static T Add<T>(T t) where T : Tween
		{
			if (!updater)
			{
				// the updater went with the scene (Engine.Reset): its tweens go too
				if ((object)updater != null) tweens.Clear();
				updater = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
			return t;
		}
		internal static void Remove(Tween t) { tweens.Remove(t); }

		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || !t.playing || t.nested) continue;
				// safe mode: a tween whose target was destroyed, or which throws, is killed
				if ((object)t.target != null && !t.target) { t.Kill(); continue; }
				try { t.Tick(dt); }
				catch (Exception e) { Debug.LogException(e); t.Kill(); }
			}
		}

		internal static float Evaluate(Ease e, float t, float s)
		{
			if (e <= Ease.Linear) return t;
			int f = ((int)e - 2) / 3, k = ((int)e - 2) % 3;
			if (k == 0) return In(f, t, s);
			if (k == 1) return 1 - In(f, 1 - t, s);
			// For Back and Elastic this halving differs from DOTween: its InOutBack scales the
			// overshoot by 1.525, and its InOutElastic uses a period of 0.45 instead of 0.3, so
			// both curves are gentler there.
			return t < 0.5f ? In(f, 2 * t, s) / 2 : 1 - In(f, 2 - 2 * t, s) / 2;
		}
		// the "In" curve of each family (Sine, Quad, Cubic, Quart, Quint, Circ, Elastic, Back, Bounce)
		static float In(int f, float t, float s)
		{
			switch (f)
			{
				case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case 5: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
				case 6:
					if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
					double p = 0.3, a = s, o;
					if (a < 1) { a = 1; o = p / 4; }
					else o = p / (2 * Math.PI) * Math.Asin(1 / a);
					return (float)(-a * Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - o) * 2 * Math.PI / p));
				case 7: return t * t * ((s + 1) * t - s);
				case 8:
					t = 1 - t;
					float b = t < 1 / 2.75f ? 7.5625f * t * t
						: t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f
						: t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f
						: 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
					return 1 - b;
				default: return (float)Math.Pow(t, f + 1);
			}
		}
	}

	// the hidden object whose Update advances every tween
	public sealed class DOTweenComponent : MonoBehaviour
	{
		/// <summary>
		/// Every tween advances on scaled Time.deltaTime with no global factor, while DOTween also
		/// multiplies by DOTween.timeScale and can run tweens on unscaled time.
		/// </summary>
		void Update() { DOTween.Update(Time.deltaTime); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null && t.active) t.ease = ease; return t; }
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (t != null && t.active) { t.ease = ease; t.overshoot = overshoot; } return t; }
		/// <summary>
		/// Delay and loops can still change after the tween has started here, while DOTween ignores
		/// SetDelay and SetLoops once a tween is past its creation.
		/// </summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && t.active) t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null && t.active) t.loops = loops; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t != null && t.active) t.autoKill = autoKillOnCompletion; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onUpdate = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onKill = action; return t; }
		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onRewind = action; return t; }
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s == null || !s.active || s.started || t == null || !t.active || t.nested) return s;
			t.nested = true;
			DOTween.Remove(t);
			s.items.Add(t);
			s.at.Add(s.duration + t.delay);
			s.duration += t.delay + t.Full;
			return s;
		}
	}

	// controls; like the real ones they do nothing on a null or killed tween
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete && !t.complete && t.loops >= 0) { t.waited = t.delay; t.MoveTo(t.Full, false); }
			t.active = t.playing = false;
			DOTween.Remove(t);
			var s = t as Sequence;
			if (s != null) foreach (Tween c in s.items) c.active = false;
			if (t.onKill != null) t.onKill();
		}
		public static void Complete(this Tween t)
		{
			if (t == null || !t.active || t.complete || t.loops < 0) return;
			t.waited = t.delay;
			t.MoveTo(t.Full, false);
			if (t.autoKill) t.Kill();
		}
		public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !(t.backwards ? t.pos <= 0 : t.complete)) t.playing = true; return t; }
		public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }
		public static void PlayForward(this Tween t)
		{
			if (t == null || !t.active) return;
			t.backwards = false;
			t.Play();
		}
		public static void PlayBackwards(this Tween t)
		{
			if (t == null || !t.active) return;
			t.backwards = true;
			t.Play();
		}
		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (t == null || !t.active || t.nested) return;
			t.waited = t.delay;
			t.playing = andPlay;
			t.MoveTo(to, false);
		}
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active || t.nested) return;
			t.playing = t.backwards = false;
			if (includeDelay) t.waited = 0;
			if (t.started && t.pos <= 0) return;
			t.MoveTo(0, false);
			t.complete = false;
			if (t.onRewind != null) t.onRewind();
		}
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			return t == null || !t.active ? -1 : includeLoops ? t.Full : t.duration;
		}
		public static float Delay(this Tween t) { return t == null || !t.active ? 0 : t.delay; }
		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
	}
}
