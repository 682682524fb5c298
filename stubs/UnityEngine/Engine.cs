// Stands in for the engine (Unity): the frame loop and life cycle a host (the example, a test) drives; Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// folder of the PlayerPrefs file and Application.persistentDataPath
		public static string dataPath = Path.Combine(Path.GetTempPath(), "engine-standin");
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static MonoBehaviour[] buf = new MonoBehaviour[64];
		static bool anyDead;

		// one whole frame: Starts, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			RunStarts();
			// as the engine does, no fixed step while time is stopped
			if (Time.timeScale > 0) Loop(0);
			Loop(1);
			RunRoutines(false);
			Loop(2);
			RunRoutines(true);
			for (int i = 0; i < doomed.Count; i++) Object.DestroyImmediate(doomed[i]);
			doomed.Clear();
			routines.RemoveAll(co => co.done);
			if (anyDead)
			{
				anyDead = false;
				objects.RemoveAll(o => o.dead);
				behaviours.RemoveAll(b => b.dead);
			}
			Input.EndFrame();
			PlayerPrefs.Flush();
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4));
			for (int i = 0; i < n; i++) Frame(deltaTime);
		}

		// the app losing or regaining focus: OnApplicationFocus sent to every live behaviour
		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && !mb.dead) Message(mb, "OnApplicationFocus", focus);
		}

		// destroys every object and forgets everything registered (for tests)
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.dead && go.transform.par == null) Kill(go);
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			doomed.Clear();
			pendingStart.Clear();
			Time.Reset();
			Input.Reset();
			Resources.registered.Clear();
			PlayerPrefs.Flush();
			PlayerPrefs.prefs = null;
			Random.rng = new System.Random(1);
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
					if (!mb.started && mb.live && !mb.dead) { mb.started = true; Call(mb, mb.msgs.start, null); }
			}
		}

		static void Loop(int kind)
		{
			int n = behaviours.Count;
			if (buf.Length < n) buf = new MonoBehaviour[n * 2];
			behaviours.CopyTo(buf);
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = buf[i];
				buf[i] = null;
				if (!mb.live || !mb.started || mb.dead) continue;
				MethodInfo m = kind == 0 ? mb.msgs.fixedUpdate : kind == 1 ? mb.msgs.update : mb.msgs.lateUpdate;
				if (m != null) Call(mb, m, null);
			}
		}

		// ---- life cycle ----
		internal static void Activate(GameObject root)
		{
			var list = new List<Component>();
			Collect(root, list);
			foreach (Component c in list) if (!c.dead && c.go.activeInHierarchy) Wake(c);
		}
		internal static void Deactivate(GameObject root)
		{
			var list = new List<Component>();
			Collect(root, list);
			foreach (Component c in list)
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				mb.gen++;
				Disable(mb);
			}
		}
		static void Collect(GameObject go, List<Component> list)
		{
			foreach (Component c in go.comps) if (c is MonoBehaviour) list.Add(c);
			foreach (Transform k in go.transform.kids) if (k.go.self) Collect(k.go, list);
		}

		internal static void Wake(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			if (mb.msgs == null) mb.msgs = Messages.For(mb.GetType());
			if (!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Call(mb, mb.msgs.awake, null);
				if (mb.dead || !mb.go.activeInHierarchy) return;
			}
			if (mb.en) Enable(mb);
		}
		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.live) return;
			mb.live = true;
			Call(mb, mb.msgs.onEnable, null);
			if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
		}
		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.live) return;
			mb.live = false;
			Call(mb, mb.msgs.onDisable, null);
		}

		internal static void Kill(GameObject go)
		{
			if (go.dead) return;
			foreach (Component c in go.comps.ToArray()) if (!(c is Transform)) Kill(c, false);
			foreach (Transform k in go.transform.kids.ToArray()) Kill(k.go);
			go.dead = go.transform.dead = anyDead = true;
			Transform p = go.transform.par;
			if (p != null) p.kids.Remove(go.transform);
		}
		internal static void Kill(Component c, bool remove)
		{
			if (c.dead) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				if (mb.awoken) Call(mb, mb.msgs.onDestroy, null);
				mb.gen++;
			}
			c.dead = anyDead = true;
			if (remove) c.go.comps.Remove(c);
		}

		internal static bool Message(MonoBehaviour mb, string name, object value)
		{
			if (mb.msgs == null) mb.msgs = Messages.For(mb.GetType());
			MethodInfo m = mb.msgs.Named(name);
			if (m == null) return false;
			Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
			return true;
		}

		static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator && !mb.dead && mb.go.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
			}
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- coroutines ----
		internal static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			while (true)
			{
				IEnumerator e = co.stack[co.stack.Count - 1];
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					if (co.stack.Count == 1)
					{
						co.done = true;
						foreach (Coroutine w in routines.ToArray()) if (w.wait == co && !w.done) Step(w);
						return;
					}
					co.stack.RemoveAt(co.stack.Count - 1);
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Add((IEnumerator)y); continue; }
				co.wait = y;
				if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static void RunRoutines(bool endOfFrame)
		{
			int n = routines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = routines[i];
				if (co.done) continue;
				MonoBehaviour mb = co.owner;
				if (mb.dead || mb.gen != co.gen) { co.done = true; continue; }
				object w = co.wait;
				bool ready = endOfFrame ? w is WaitForEndOfFrame
					: !(w is WaitForEndOfFrame) && co.frame != Time.frameCount
						&& (w is WaitForSeconds ? Time.time >= co.until : w is Coroutine ? ((Coroutine)w).done : true);
				if (ready) Step(co);
			}
		}

		// the messages a behaviour answers, found by name anywhere in its class hierarchy
		internal sealed class Messages
		{
			static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
			readonly Type type;
			readonly Dictionary<string, MethodInfo> named = new Dictionary<string, MethodInfo>();
			internal MethodInfo awake, start, update, fixedUpdate, lateUpdate, onEnable, onDisable, onDestroy;

			internal static Messages For(Type t)
			{
				Messages m;
				if (cache.TryGetValue(t, out m)) return m;
				m = cache[t] = new Messages(t);
				return m;
			}
			Messages(Type t)
			{
				type = t;
				awake = Find("Awake", 0); start = Find("Start", 0); update = Find("Update", 0); fixedUpdate = Find("FixedUpdate", 0);
				lateUpdate = Find("LateUpdate", 0); onEnable = Find("OnEnable", 0); onDisable = Find("OnDisable", 0); onDestroy = Find("OnDestroy", 0);
			}
			internal MethodInfo Named(string name)
			{
				MethodInfo found;
				return named.TryGetValue(name, out found) ? found : named[name] = Find(name, 1);
			}
			MethodInfo Find(string name, int maxArgs)
			{
				MethodInfo found = null;
				for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= maxArgs && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
				return found;
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float timeScale = 1;
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			// This advances by the simulated step, not by wall-clock time, unlike Unity, where
			// realtimeSinceStartup reads the real clock. A frame of 1/60 adds exactly 1/60,
			// however long the host took to run it.
			realtimeSinceStartup += dt;
			// deltaTime has no cap here, unlike Unity, which limits it to Time.maximumDeltaTime.
			// For example, Frame(1f) at timeScale 1 gives a deltaTime of 1.
			deltaTime = dt * timeScale;
			time += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}
		internal static void Reset()
		{
			deltaTime = smoothDeltaTime = time = unscaledDeltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}
}
