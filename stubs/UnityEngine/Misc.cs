// Stands in for the engine (Unity): Debug, Application, Screen, SystemInfo, PlayerPrefs (kept in a file), Resources, WWW (no network), Android bridge, attributes and small enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		internal static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string bundleIdentifier = "com.example.game";
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string persistentDataPath { get { return Engine.dataPath; } }
		// no browser here: the last URL asked for
		public static string openedURL;
		public static void OpenURL(string url) { openedURL = url; }
		/// <summary>
		/// Does nothing in this stub, whereas Unity runs the script in the hosting web page.
		/// </summary>
		public static void ExternalEval(string script) { }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10, Italian = 21 }

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static bool fullScreen;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Always 4096 in this stub, whereas Unity reports the device's memory in megabytes.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, JsonElement> prefs;
		static string loadedFrom;
		static bool dirty;
		static string File { get { return Path.Combine(Engine.dataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (prefs == null || loadedFrom != Engine.dataPath)
				{
					loadedFrom = Engine.dataPath;
					prefs = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
				}
				return prefs;
			}
		}
		static void Set(string key, object value) { Prefs[key] = JsonSerializer.SerializeToElement(value); dirty = true; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { JsonElement e; return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { JsonElement e; return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { JsonElement e; return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { dirty |= Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); dirty = true; }
		public static void Save() { dirty = true; Flush(); }
		internal static void Flush()
		{
			if (!dirty || prefs == null) return;
			dirty = false;
			Directory.CreateDirectory(loadedFrom);
			System.IO.File.WriteAllText(Path.Combine(loadedFrom, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		// host side: what Load returns for this path; a GameObject becomes an asset (out of the scene, never woken)
		public static void Register(string path, Object asset)
		{
			var go = asset as GameObject;
			if (go != null && !go.assetRoot)
			{
				go.transform.SetParent(null, true);
				bool was = go.activeInHierarchy;
				go.assetRoot = true;
				if (was) Engine.Deactivate(go);
			}
			registered[path] = asset;
		}
		public static Object Load(string path) { Object o; return registered.TryGetValue(path, out o) && o ? o : null; }
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		public static T GetBuiltinResource<T>(string path) where T : Object
		{
			T o = Load(path) as T;
			if (o == null) { o = (T)Activator.CreateInstance(typeof(T), true); o.name = path; }
			return o;
		}
		/// <summary>
		/// Unloads nothing in this stub and returns an operation that is already done, whereas
		/// Unity frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	// no network here: a request never gets data
	public class WWW
	{
		public WWW(string url) { this.url = url; }
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get { return "no network: " + url; } }
		public Texture2D texture { get { return null; } }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public static class Caching
	{
		/// <summary>
		/// Clears nothing and always returns true in this stub, whereas Unity deletes the cached
		/// files.
		/// </summary>
		public static bool CleanCache() { return true; }
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing in this stub, whereas Unity copies source into dest through the material's
		/// shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public delegate void AndroidJavaRunnable();
	/// <summary>
	/// Every call does nothing and every read returns the type's default in this stub, whereas
	/// Unity calls into the Java object over JNI.
	/// </summary>
	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// The class name is ignored in this stub, whereas Unity looks up that Java class.
		/// </summary>
		public AndroidJavaClass(string className) { }
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, NotEditable = 8 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Experimental.Director
{
	// only named by a using
	class Placeholder { }
}
