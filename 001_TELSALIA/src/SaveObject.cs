using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The save. Each saved class has one live component on the persistent "SaveObject" object, kept
/// across loads (a load rewrites its fields). The save string is a JSON object with one entry per
/// class holding its public fields, Obscured values as their plain value; it is kept in PlayerPrefs
/// under saveName. A field missing from a string gets the class's initial value.
/// </summary>
public static class SaveObject {
	public static string saveName = "player";
	public static long progressCloud;
	public static bool initialized;
	public static Caller caller = new Caller();

	static readonly Type[] saved = { typeof(Progress), typeof(KongStats), typeof(Times), typeof(MissionSave), typeof(Settings), typeof(ConfigureStats) };
	static readonly Dictionary<Type, Component> live = new Dictionary<Type, Component>();
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
	static GameObject holder;
	static string defaults;
	static Action refreshCallback;

	public static T Get<T>() where T : Component {
		if (!holder) Initialize();
		return (T)live[typeof(T)];
	}

	/// <summary>
	/// Creates the components once; their initial values are kept as the new-game save.
	/// </summary>
	public static void Initialize() {
		if (holder) return;
		holder = new GameObject("SaveObject");
		UnityEngine.Object.DontDestroyOnLoad(holder);
		foreach (Type t in saved) {
			live[t] = holder.AddComponent(t);
			// As the engine's serializer does, a list left unset starts empty.
			foreach (FieldInfo f in t.GetFields())
				if (f.GetValue(live[t]) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(live[t], Activator.CreateInstance(f.FieldType));
		}
		defaults = GetSaveString();
		initialized = true;
	}

	/// <summary>
	/// Reads the save kept under name (or saveName when empty), which becomes saveName; no save
	/// there gives a new game.
	/// </summary>
	public static void Load(string name = null) {
		if (!string.IsNullOrEmpty(name)) saveName = name;
		string s = PlayerPrefs.GetString(saveName, "");
		if (s == "") NewGame();
		else LoadFromString(s);
	}

	/// <summary>
	/// Writes the save under saveName, then sends "Save" (the cloud copy listens).
	/// </summary>
	public static void Save() {
		PlayerPrefs.SetString(saveName, GetSaveString());
		PlayerPrefs.Save();
		caller.Call("Save");
	}

	public static void NewGame() {
		if (!holder) Initialize();
		LoadFromString(defaults);
	}

	public static void SetRefreshCallback(Action callback) {
		refreshCallback = callback;
	}

	public static void Refresh() {
		if (refreshCallback != null) refreshCallback();
	}

	public static string GetSaveString() {
		if (!holder) Initialize();
		var all = new JsonObject();
		foreach (Type t in saved) {
			var fields = new JsonObject();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				Type plain = Plain(f.FieldType);
				fields[f.Name] = JsonSerializer.SerializeToNode(Convert(f.GetValue(live[t]), f.FieldType, plain), plain, options);
			}
			all[t.Name] = fields;
		}
		return all.ToJsonString();
	}

	/// <summary>
	/// Throws on a string that is not a save, before anything is changed.
	/// </summary>
	public static void LoadFromString(string s) {
		JsonObject all = JsonNode.Parse(s).AsObject();
		if (!holder) Initialize();
		if (s != defaults) Apply(JsonNode.Parse(defaults).AsObject());
		Apply(all);
	}

	static void Apply(JsonObject all) {
		foreach (Type t in saved) {
			JsonObject fields = all[t.Name] as JsonObject;
			if (fields == null) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				JsonNode v;
				if (!fields.TryGetPropertyValue(f.Name, out v)) continue;
				Type plain = Plain(f.FieldType);
				f.SetValue(live[t], Convert(v == null ? null : v.Deserialize(plain, options), plain, f.FieldType));
			}
		}
	}

	// The anti-cheat types are saved as the plain value they convert to.
	static Type Plain(Type t) {
		if (t.Namespace != "CodeStage.AntiCheat.ObscuredTypes") return t;
		foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
			if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.GetParameters()[0].ParameterType == t && m.ReturnType.IsPrimitive) return m.ReturnType;
		return t;
	}

	static object Convert(object value, Type from, Type to) {
		if (from == to) return value;
		foreach (MethodInfo m in (from.IsPrimitive ? to : from).GetMethods(BindingFlags.Public | BindingFlags.Static))
			if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType == from) return m.Invoke(null, new[] { value });
		return value;
	}
}
