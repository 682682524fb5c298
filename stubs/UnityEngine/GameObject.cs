// Stands in for the engine (Unity): GameObject, a node of the object tree holding its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>(4);
		internal bool self = true, assetRoot;
		readonly Transform tr;
		/// <summary>
		/// Any int is accepted here, unlike Unity, which only allows layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			Engine.objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; ; t = t.par)
				{
					if (!t.go.self) return false;
					if (t.par == null) return !t.go.assetRoot;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (self == value || dead) return;
			bool was = activeInHierarchy;
			self = value;
			if (activeInHierarchy != was) { if (was) Engine.Deactivate(this); else Engine.Activate(this); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < comps.Count; i++) if (comps[i] is T) return (T)(object)comps[i];
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			for (int i = 0; i < comps.Count; i++) if (comps[i] is T) list.Add((T)(object)comps[i]);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return InChildren<T>(includeInactive || activeInHierarchy, includeInactive, null);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			InChildren<T>(includeInactive || activeInHierarchy, includeInactive, list);
			return list.ToArray();
		}
		// as the engine does, the object called on is always searched; inactive children (and what they hold) only with includeInactive
		T InChildren<T>(bool active, bool includeInactive, List<T> all)
		{
			for (int i = 0; i < comps.Count; i++)
				if (comps[i] is T)
				{
					if (all == null) return (T)(object)comps[i];
					all.Add((T)(object)comps[i]);
				}
			if (!active) return default(T);
			List<Transform> kids = tr.kids;
			for (int i = 0; i < kids.Count; i++)
			{
				GameObject k = kids[i].go;
				if (!includeInactive && !k.self) continue;
				T found = k.InChildren<T>(true, includeInactive, all);
				if (all == null && found != null) return found;
			}
			return default(T);
		}
		public T GetComponentInParent<T>()
		{
			// as the engine does, inactive objects on the way up are skipped
			for (Transform t = tr; t != null; t = t.par)
			{
				T found = t.go.activeInHierarchy ? t.go.GetComponent<T>() : default(T);
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (Component c in comps.ToArray())
					if (c is MonoBehaviour && !c.dead) got |= Engine.Message((MonoBehaviour)c, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			var all = Engine.objects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.name == name && !go.dead && go.activeInHierarchy) return go;
			}
			if (name.IndexOf('/') < 0) return null;
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.name != path[0] || go.tr.par != null || go.dead) continue;
				Transform t = go.tr.Find(path[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
