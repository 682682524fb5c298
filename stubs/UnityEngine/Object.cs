// Stands in for the engine (Unity): Object, the root of every engine object (null-equal once destroyed), Instantiate, Destroy and the find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		internal bool dead;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override string ToString() { return dead ? "null" : name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.dead, bn = (object)b == null || b.dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.dead; }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (o as Object); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (go == null && c == null)
			{
				// MemberwiseClone is shallow, so reference fields stay shared with the original: a
				// cloned Material here writes SetFloat and SetTexture into the same values
				// dictionary as its source, whereas in Unity an instantiated material is an
				// independent copy.
				Object o = (Object)original.MemberwiseClone();
				o.id = ++lastId;
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneTree(go ?? c.gameObject, map);
			return c == null ? clone : map[c];
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object obj)
		{
			if (obj && !Engine.doomed.Contains(obj)) Engine.doomed.Add(obj);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) Engine.Kill(go);
			else if (c != null && !(c is Transform)) Engine.Kill(c, true);
			else if (c == null) obj.dead = true;
		}
		/// <summary>
		/// Does nothing in this stub, whereas Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = Engine.objects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.dead || !go.activeInHierarchy) continue;
				if (go is T) return (T)(Object)go;
				for (int j = 0; j < go.comps.Count; j++) if (go.comps[j] is T) return (T)(Object)go.comps[j];
			}
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			var all = Engine.objects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.dead || !go.activeInHierarchy) continue;
				if (go is T) found.Add((T)(Object)go);
				for (int j = 0; j < go.comps.Count; j++) if (go.comps[j] is T) found.Add((T)(Object)go.comps[j]);
			}
			return found.ToArray();
		}
	}

	// Instantiate: clones a GameObject tree, copies each component's serialized fields and points references inside the tree at the clones.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			Transform st = src.transform;
			Vector3 pos = st.position;
			Quaternion rot = st.rotation;
			GameObject root = Copy(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = pos;
			root.transform.localRotation = rot;
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			if (root.activeInHierarchy) Engine.Activate(root);
			return root;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.layer = src.layer;
			go.self = src.self;
			go.hideFlags = src.hideFlags;
			Transform t = go.transform, st = src.transform;
			map[src] = go;
			map[st] = t;
			if (parent != null) { t.par = parent; parent.kids.Add(t); }
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				if (c is Behaviour) ((Behaviour)n).en = ((Behaviour)c).en;
				go.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform k in st.kids) Copy(k.gameObject, t, map);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v;
				if (Value(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
			}
		}

		// false when the engine would not serialize a value of this type
		static bool Value(object v, Type t, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object o;
				if (v != null && map.TryGetValue((Object)v, out o)) r = o;
				return true;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && (t.Assembly == engine || t.IsSerializable))) return true;
			if (depth > 7) return false;
			Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (e != null)
			{
				if (v == null) return true;
				var src = (IList)v;
				IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < src.Count; i++)
				{
					object x;
					if (!Value(src[i], e, map, depth + 1, out x)) return false;
					if (t.IsArray) dst[i] = x; else dst.Add(x);
				}
				r = dst;
				return true;
			}
			if (!t.IsClass || !t.IsSerializable || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
			if (v == null) return true;
			r = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, r, map, depth + 1);
			return true;
		}

		// public or [SerializeField] fields of the game's types; every field of the stand-ins' own types
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fs;
			if (fieldCache.TryGetValue(type, out fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || t.Assembly == engine || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
			return fieldCache[type] = list.ToArray();
		}
	}
}
