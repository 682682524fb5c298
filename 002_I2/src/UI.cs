/*
 * Runs the UI root as a singleton that is found in the scene or instantiated from the "UIRoot"
 * resource on first access, and keeps a static registry of live UIItems by name. Three serialized
 * maps (item name to prefab, group name to member names, root name to the group entries it added)
 * let Get load a page's prefab on demand and let the group methods act on all members. submit
 * rebuilds those maps on the prefab asset, and Awake rebuilds their lookups at start. A shared
 * Caller carries events such as Freeze and Unfreeze, and static helpers format counts and times
 * and place pointer objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[ExecuteInEditMode]
public class UI : MonoBehaviour
{
	private static Camera _camera;
	/// <summary>
	/// Cached after the first lookup: the first Camera found under the singleton. Reading it goes
	/// through instance, so it can create the UI root.
	/// </summary>
	static public Camera camera
	{
		get
		{
			if (_camera == null)
    		{
    			_camera = instance.GetComponentInChildren<Camera>();
			}
			return _camera;
		}
	}

	/// <summary>
	/// Reads the serialized _usesControllers flag of the singleton.
	/// </summary>
	static public bool usesControllers { get { return instance._usesControllers; } }


	
	/// <summary>
	/// Shared event hub. Update raises Freeze and Unfreeze on it, and UIButton listens on it for
	/// DisableAll, DisableAllBut and RecoverFromDisable.
	/// </summary>
	public static Caller caller = new Caller();

	private static UI _instance;
	/// <summary>
	/// In play mode a missing UI is instantiated from the "UIRoot" resource. In edit mode only an
	/// existing scene object is used, so the result can be null. Awake is called explicitly to set
	/// _instance before returning. Its guard on _instance makes any further Awake call a no-op.
	/// </summary>
	static public UI instance
	{
		get
		{
			if (_instance == null)
			{
				var temp = FindObjectOfType<UI>();
				if (Application.isPlaying)
				{
					if (temp == null)
					{
						((GameObject) Instantiate(Resources.Load("UIRoot"))).GetComponent<UI>().Awake();
						// _instance was assigned by the explicit Awake just above. Renaming
						// removes the "(Clone)" suffix Unity adds on Instantiate.
						_instance.name = "UIRoot";
					}
					else
					{
						temp.Awake();
					}
				}
				else if(temp)
				{
					temp.Awake();
				}
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Hours are not padded, and minutes and seconds are padded to two digits. For 3725: minutes
	/// 62, hours 1, minutes 2, seconds 5, giving "1:02:05". For 125 there are no hours, giving
	/// "02:05".
	/// </summary>
	static public string TimifyHours(int seconds)
	{
		int minutes = Mathf.FloorToInt(seconds/60);
		int hours = Mathf.FloorToInt(minutes/60);
		minutes = Mathf.FloorToInt(minutes%60);
		
		int remainingSeconds = Mathf.FloorToInt(seconds%60);
		
		string minutesStr = minutes.ToString();
		string hoursStr = hours.ToString();
		string remainingSecondsStr = remainingSeconds.ToString();
		
		if(minutes<10)
		{
			minutesStr = "0"+minutes;
		}
		
		if(remainingSeconds<10)
		{
			remainingSecondsStr = "0"+remainingSeconds;
		}
		
		if(hours>0)
		{
			return hoursStr+":"+minutesStr+":"+remainingSecondsStr;
		}
		else
		{
			return minutesStr+":"+remainingSecondsStr;
		}
	}

	#region source

	/// <summary>
	/// Loaded prefab asset, not the scene instance. sourceInstance and SourceFPI read the asset, so
	/// submit edits the prefab's saved maps.
	/// </summary>
	private static GameObject _source;

	public static GameObject source
	{
		get
		{
			if(_source == null)
			{
				_source = Resources.Load("UIRoot") as GameObject;
			}
			return _source;
		}
	}

	static public UI sourceInstance
	{
		get
		{
			return source.GetComponent<UI>();
		}
	}
	#endregion

	/// <summary>
	/// Only forces the instance getter to run; the early return changes nothing further.
	/// </summary>
	public static void Initialize()
	{
		if(instance == null)
		{
			return;
		}
	}

	/// <summary>
	/// Set by Awake once a UI has claimed the singleton.
	/// </summary>
	public static bool ready;

	/// <summary>
	/// The first UI to run claims the singleton, and later ones return early without being
	/// destroyed. The lookups are rebuilt from the serialized lists before anything reads them.
	/// Setting eventMask to 0 leaves the camera sending no mouse events to any layer; UIButton
	/// tests touches itself in its Update.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			return;
		}
		_instance = this;
		ready = true;
		groups.startLud();
		groupLinks.startLud();
		topmostLinks.startLud();
		if (Application.isPlaying)
		{
			DontDestroyOnLoad(gameObject);
		}
		
		UI.camera.eventMask = 0;
	}
	
	
	/// <summary>
	/// Filled by AddItem and RemoveItem and keyed by GameObject name, so items that share a name
	/// overwrite each other.
	/// </summary>
	private static Dictionary<string,UIItem> items = new Dictionary<string, UIItem>();

	

	/// <summary>
	/// Object whose public methods UIButton looks up by name through reflection and invokes on
	/// select.
	/// </summary>
	public MonoBehaviour _FPI;
	private UnityEngine.Object fpi;

	/// <summary>
	/// True while the last frame took longer than the threshold in Update.
	/// </summary>
	bool frozen;

	public static MonoBehaviour FPI
	{ 
		get
		{
			// instance is itself a UI, so this reads its own _FPI.
			return instance.GetComponent<UI>()._FPI;
		}
	}

	public static MonoBehaviour SourceFPI
	{ 
		get
		{
			return source.GetComponent<UI>()._FPI;
		}
	}
	
	/// <summary>
	/// Item name to the Resources path of the prefab that contains it.
	/// </summary>
	[SerializeField]
	private SerializedDictionary1 topmostLinks = new SerializedDictionary1();

	/// <summary>
	/// Group name to the names of the UIGrouped items in that group.
	/// </summary>
	[SerializeField]
	public SerializedDictionary2 groups = new SerializedDictionary2();

	/// <summary>
	/// Root object name to the (group, item) pairs that root contributed, so submit can remove them
	/// again.
	/// </summary>
	[SerializeField]
	private SerializedDictionary3 groupLinks = new SerializedDictionary3();

	public bool _usesControllers = true;
	
	/// <summary>
	/// Events fire only on a change. A 0.06 s frame after fast frames raises Freeze once, and the
	/// next frame of 0.05 s or less raises Unfreeze.
	/// </summary>
	private void Update()
	{
		var wasFrozen = frozen;
		frozen = Time.deltaTime > 0.05f;
		if(wasFrozen != frozen)
		{
			if(frozen)
			{
				caller.Call("Freeze");
			}
			else
			{
				caller.Call("Unfreeze");
			}
		}
	}
	
	public void Reload()
	{
	}

	/// <summary>
	/// Returns the item itself if it is a button, otherwise a UIButton on the same GameObject, or
	/// null.
	/// </summary>
	public static UIButton GetButton(string name, bool instantiateIfNotThere = true)
	{
		var item = Get(name, instantiateIfNotThere);
		if(item is UIButton)
		{
			return item as UIButton;
		}
		return item == null? null : item.GetComponent<UIButton>();
	}

	public static UIPage GetPage(string name, bool instantiateIfNotThere = true)
	{
		var item = Get(name, instantiateIfNotThere);
		if(item is UIPage)
		{
			return item as UIPage;
		}
		return item == null? null : item.GetComponent<UIPage>();
	}

	/// <summary>
	/// A registry hit returns at once. Otherwise, if instantiation is allowed, the prefab named in
	/// topmostLinks is used. If UIPacks already holds it, the pack is switched on so
	/// GameObject.Find can see the active object, and the nearest UIItem on it or above it is taken
	/// before the pack is switched off. If not, the resource is instantiated and the registry is
	/// read again. That only succeeds if the new object has registered through AddItem by then.
	/// </summary>
	public static UIItem Get(string name, bool instantiateIfNotThere = true)
	{
		UIItem item = null;
		if(!items.TryGetValue(name, out item) || item == null)
		{
			if(instantiateIfNotThere)
			{
				string prefabName = string.Empty;
				if(instance.topmostLinks.TryGetValue(name, out prefabName))
				{
					GameObject prefab;
					if(UIPack.instantiatedPacks.TryGetValue(prefabName, out prefab))
					{
						prefab.SetActive(true);
						var go = GameObject.Find(name);
						if(go != null)
						{
							item = go.GetComponentInParent<UIItem>();
						}
						prefab.SetActive(false);
					}
					else
					{
						Instantiate(Resources.Load(prefabName));
					}
				}
				if(item == null)
				{
					if(items.TryGetValue(name, out item))
					{
						return item;
					}
					return null;
				}
			}
		}
		return item;
	}

	/// <summary>
	/// Never instantiates, and the action runs only for an item that is registered and not
	/// destroyed.
	/// </summary>
	public static void DoGetIfAvailable(string name, Action<UIItem> action)
	{
		var item = Get(name, false);
		if(item)
		{
			action(item);
		}
	}

	/// <summary>
	/// Unlike GetButton and GetPage, this also searches child objects for T.
	/// </summary>
	public static T Get<T>(string name, bool instantiateIfNotThere = true) where T: MonoBehaviour
	{
		var item = Get(name, instantiateIfNotThere);
		if(item == null)
		{
			return (T) null;
		}
		if(item is T)
		{
			return item as T;
		}
		return item.GetComponentInChildren<T>();
	}

	/// <summary>
	/// Edits the maps on the prefab asset, not on this object. First every item link to this prefab
	/// is dropped, and this root's old group memberships are removed, deleting any group left
	/// empty. Then each UIItem under go is linked to the prefab and added to its group. Example: if
	/// this root alone put "BuyBtn" in group "tabs", that group disappears and is rebuilt only if
	/// "BuyBtn" still names it.
	/// </summary>
	public void submit(GameObject go, string prefab)
	{
		sourceInstance.topmostLinks.RemoveFromValue(prefab);

		List<StringPair> groups;
		if(sourceInstance.groupLinks.TryGetValue(go.name, out groups))
		{
			int i = groups.Count;
			while(i-->0)
			{
				var group = groups[i];
				List<string> grp;
				if(sourceInstance.groups.TryGetValue(group.one, out grp))
				{
					grp.Remove(group.two);
					if(grp.Count == 0)
					{
						sourceInstance.groups.Remove(group.one);
					}
				}
			}
		}
		// Add on an existing key swaps in this new empty list, which the loop below refills.
		sourceInstance.groupLinks.Add(go.name, new List<StringPair>());
		var items = go.GetComponentsInChildren<UIItem>();
		int j = items.Length;
		while(j-->0)
		{
			// Removing first moves the key to the end of the serialized lists; Add alone would
			// update it in place.
			sourceInstance.topmostLinks.Remove(items[j].name);
			sourceInstance.topmostLinks.Add(items[j].name, prefab);
			if(items[j] is UIGrouped)
			{
				var grouped = items[j] as UIGrouped;
				if(!string.IsNullOrEmpty(grouped.group))
				{
					List<string> grp;
					if(!sourceInstance.groups.TryGetValue(grouped.group, out grp))
					{
						grp = new List<string>();
						sourceInstance.groups.Add(grouped.group, grp);
					}
					if(!grp.Contains(grouped.name))
					{
						grp.Add(grouped.name);
					}
					List<StringPair> gLink;
					if(sourceInstance.groupLinks.TryGetValue(go.name, out gLink))
					{
						gLink.Add(new StringPair(grouped.group, grouped.name));
					}
				}
			}
		}

	}

	/// <summary>
	/// Overwrites any entry with the same name, so the last item registered wins.
	/// </summary>
	internal static void AddItem(UIItem item)
	{
		items[item.name] = item;
	}

	/// <summary>
	/// Removes whatever entry has this name, even if it holds a different item.
	/// </summary>
	internal static void RemoveItem(UIItem item)
	{
		items.Remove(item.name);
	}

	/// <summary>
	/// Starts at the parent, so go's own component is never returned. The nearest ancestor with T
	/// wins, and the result is null once the root is passed.
	/// </summary>
	public static T GetParent<T> (GameObject go) where T : UIItem
	{
		var trans = go.transform;
		while(trans.transform.parent != null)
		{
			trans = trans.transform.parent;
			var grand = trans.GetComponent<T>();
			if (grand != null)
			{
				return grand;
			}
		}
		return null;
	}
	
	public static UIItem GetParent (GameObject go)
	{
		return GetParent<UIItem>(go);
	}

	/// <summary>
	/// Puts a comma every three digits from the right, and the offset skips a leading minus sign.
	/// For 1234567: length 7, rest 4 gives "1234,567", then rest 1 gives "1,234,567". For -1234:
	/// rest 1 is inserted at 2, giving "-1,234".
	/// </summary>
	public static string spacify(int val)
	{
		string str = val.ToString();
		int rest = str.Length;
		if(str.IndexOf("-")==0)
		{
			rest--;
		}
		rest-=3;
		while(rest>0)
		{
			str = str.Insert(rest + (val < 0 ? 1 : 0), ",");
			rest-=3;
		}
		return str;
	}

	/// <summary>
	/// Same grouping as the int overload, for long values.
	/// </summary>
	public static string spacify(long val)
	{
		string str = val.ToString();
		int rest = str.Length;
		if(str.IndexOf("-")==0)
		{
			rest--;
		}
		rest-=3;
		while(rest>0)
		{
			str = str.Insert(rest + (val < 0 ? 1 : 0), ",");
			rest-=3;
		}
		return str;
	}
	
	/// <summary>
	/// For 754 tenths: 1 minute, 7 seconds, 4 tenths, giving "01:07:40". The appended "0" makes the
	/// last field two digits.
	/// </summary>
	static public string TimifyTenths(int tenthSeconds)
	{
		int minutes = Mathf.FloorToInt(tenthSeconds/600);
		int seconds = Mathf.FloorToInt((tenthSeconds%600)/10);
		int tenths = Mathf.FloorToInt(((tenthSeconds%600)%10));
		
		string minutesStr = minutes.ToString();
		string secondsStr = seconds.ToString();
		string tenthsStr = tenths.ToString();
		
		if(minutes<10)
		{
			minutesStr = "0"+minutes;
		}
		
		if(seconds<10)
		{
			secondsStr = "0"+seconds;
		}
		return minutesStr+":"+secondsStr+":"+tenthsStr+"0";
	}
	
	/// <summary>
	/// Minutes are not capped at 60, so 3725 gives "62:05" and 125 gives "02:05".
	/// </summary>
	static public string Timify(int seconds)
	{
		int minutes = Mathf.FloorToInt(seconds/60);
		int remainingSeconds = Mathf.FloorToInt(seconds%60);
		
		string minutesStr = minutes.ToString();
		string secondsStr = remainingSeconds.ToString();
		
		if(minutes<10)
		{
			minutesStr = "0"+minutes;
		}
		
		if(remainingSeconds<10)
		{
			secondsStr = "0"+remainingSeconds;
		}
		return minutesStr+":"+secondsStr;
	}

	/// <summary>
	/// Uses GetPage with instantiation, so showing a group can load its prefabs. Members are walked
	/// from last to first.
	/// </summary>
	public static void ShowGroup(string group, bool instant = false, bool showAnyway = false)
	{
		List<string> names;
		if(!instance.groups.TryGetValue(group, out names))
		{
			return;
		}
		int i = names.Count;
		while(i-->0)
		{
			GetPage(names[i]).ShowGroup(instant, showAnyway);
		}
	}

	/// <summary>
	/// Passing false to GetPage means only pages that already exist are hidden, and no prefab is
	/// loaded.
	/// </summary>
	public static void HideGroup(string group, bool instant = false, bool noReaction = false)
	{
		List<string> names;
		if(!instance.groups.TryGetValue(group, out names))
		{
			return;
		}
		int i = names.Count;
		while(i-->0)
		{
			var page = GetPage(names[i], false);
			if(page != null)
			{
				page.Hide(instant, noReaction);
			}
		}
	}

	/// <summary>
	/// The action needs the item active in the hierarchy. An item under an inactive ancestor is
	/// detached to the scene root, and an inactive item is switched on. After the action the parent
	/// is restored first, then the item's own active flag.
	/// </summary>
	public static void DoToGroup(string group, Action<UIGrouped> act, bool instantiateIfNotThere = true)
	{
		List<string> names;
		if (instance.groups.TryGetValue(group, out names))
		{
			int i = names.Count;
			while (i-- > 0)
			{
				var item = Get(names[i], instantiateIfNotThere) as UIGrouped;
				if (item != null)
				{
					Transform parent = null;
					var actiiiive = item.gameObject.activeSelf;
					if (!item.gameObject.activeInHierarchy)
					{
						parent = item.transform.parent;
						item.transform.parent = null;
					}
					if (!actiiiive)
					{
						item.gameObject.SetActive(true);
					}
					act(item);
					if (parent != null)
					{
						item.transform.parent = parent;
					}
					item.gameObject.SetActive(actiiiive);
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the singleton so the next access finds or creates a new root.
	/// </summary>
	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Only checks whether the name is a key, so a registered entry whose object was destroyed
	/// still counts as present. It does not consult UIPacks and returns nothing.
	/// </summary>
	public static void PreloadPage(string name)
	{
		UIItem item = null;
		if(!items.TryGetValue(name, out item))
		{
			string prefabName;
			if(instance.topmostLinks.TryGetValue(name, out prefabName))
			{
				Instantiate(Resources.Load(prefabName));
			}
		}
	}
	
	/// <summary>
	/// Needs a Renderer on the item's object. The pointer is centred over the bounds, 30 units
	/// above the top and 20 below the item's z, under the same parent and at unit scale.
	/// </summary>
	public static void PointTo(string name, GameObject pointer)
	{
		var parentGo = Get(name).gameObject;

		Vector3 pos = new Vector3(parentGo.GetComponent<Renderer>().bounds.center.x,
								  parentGo.GetComponent<Renderer>().bounds.max.y + 30,
		                          parentGo.transform.position.z - 20);
		pointer.transform.parent = parentGo.transform.parent;
		pointer.transform.position = pos;
		pointer.transform.localScale = new Vector3(1, 1, 1);
		pointer.SetActive(true);
	}

	/// <summary>
	/// Places the pointer 60 units below the bottom of the bounds and 200 below the item's z. The y
	/// scale of -1 flips it vertically.
	/// </summary>
	public static void PointToUnder(string name, GameObject pointer)
	{
		var parentGo = Get(name).gameObject;
		Vector3 pos = new Vector3(parentGo.GetComponent<Renderer>().bounds.center.x,
		                          parentGo.GetComponent<Renderer>().bounds.min.y - 60,
		                          parentGo.transform.position.z - 200);
		pointer.transform.parent = parentGo.transform.parent;
		pointer.transform.position = pos;
		pointer.transform.localScale = new Vector3(1, -1, 1);
		pointer.SetActive(true);
	}

	/// <summary>
	/// The placement runs later through PuppetMaster.WaitToDo with 15, so bounds are read then, not
	/// now. The pointer's scale is left unchanged.
	/// </summary>
	public static void PointTo(GameObject go, GameObject pointer)
	{
		PuppetMaster.WaitToDo(() =>
		{
			Vector3 pos = new Vector3(go.GetComponent<Renderer>().bounds.center.x,
			                          go.GetComponent<Renderer>().bounds.max.y + 30,
			                          go.transform.position.z - 70);
			pointer.transform.parent = go.transform.parent;
			pointer.transform.position = pos;
			pointer.SetActive(true);
		}, 15);
	}
}


/// <summary>
/// Parallel key and value lists that Unity can serialize, plus a runtime dictionary. keys[i] pairs
/// with values[i], and every mutator updates both forms.
/// </summary>
[Serializable]
public class SerializedDictionary1
{
	private Dictionary<string, string> _lud;

	[SerializeField]
	private List<string> keys = new List<string>();

	[SerializeField]
	private List<string> values = new List<string>();

	/// <summary>
	/// Built on first read if startLud has not run yet.
	/// </summary>
	public Dictionary<string, string> lud
	{
		get
		{
			 if(_lud == null)
			{
				startLud();
			}
			return _lud;
		}
	}

	public void Remove(string key)
	{
		var ind = keys.IndexOf(key);
		if(ind > -1)
		{
			keys.RemoveAt(ind);
			values.RemoveAt(ind);
			lud.Remove(key);
		}
	}

	/// <summary>
	/// Removes every entry holding this value, searching again after each removal because indices
	/// shift.
	/// </summary>
	public void RemoveFromValue(string value)
	{
		var ind = values.IndexOf(value);
		while(ind > -1)
		{
			var key = keys[ind];
			keys.RemoveAt(ind);
			values.RemoveAt(ind);
			lud.Remove(key);
			ind = values.IndexOf(value);
		}
	}

	/// <summary>
	/// Adds a new key, or replaces the value of an existing key in both forms.
	/// </summary>
	public void Add(string key, string value)
	{
		var ind = keys.IndexOf(key);
		if(ind==-1)
		{
			keys.Add(key);
			values.Add(value);
		}
		else
		{
			values[ind] = value;
		}
		lud[key] = value;
	}

	public bool TryGetValue(string key, out string returned)
	{
		return lud.TryGetValue(key, out returned);
	}
	
	/// <summary>
	/// Walks the lists from last to first. The first exception, such as a duplicate key or a values
	/// list shorter than keys, stops the rebuild and keeps the entries added so far. For a
	/// duplicated key the later copy wins.
	/// </summary>
	public void startLud()
	{
		_lud = new Dictionary<string, string>();
		int count = keys.Count;
		while(count-->0)
		{
			try
			{
			lud.Add(keys[count], values[count]);
			}
			catch
			{
				return;
			}
		}
	}
}


/// <summary>
/// Same scheme, with each list held in a ListOfStrings wrapper so Unity can serialize the list of
/// lists.
/// </summary>
[Serializable]
public class SerializedDictionary2
{
	private Dictionary<string, ListOfStrings> _lud;

	[SerializeField]
	private List<string> keys = new List<string>();
	
	[SerializeField]
	private List<ListOfStrings> values = new List<ListOfStrings>();
	
	public Dictionary<string, ListOfStrings> lud
	{
		get
		{
			 if(_lud == null)
			{
				startLud();
			}
			return _lud;
		}
	}
	
	public void Remove(string key)
	{
		var ind = keys.IndexOf(key);
		if(ind > -1)
		{
			keys.RemoveAt(ind);
			values.RemoveAt(ind);
			lud.Remove(key);
		}
	}
	
	/// <summary>
	/// A new key stores the caller's own list object, not a copy, so later edits to that list (as
	/// in submit's grp.Add) show up here.
	/// </summary>
	public void Add(string key, List<string> value)
	{
		var ind = keys.IndexOf(key);
		if(ind==-1)
		{
			keys.Add(key);
			var lost = new ListOfStrings(value);
			values.Add(lost);
			lud[key] = lost;
		}
		else
		{
			values[ind].list = value;
			lud[key].list = value;
		}
	}

	/// <summary>
	/// Returns the inner list, or null when the key is missing.
	/// </summary>
	public bool TryGetValue(string key, out List<string> returned)
	{
		ListOfStrings lost;
		var hit = lud.TryGetValue(key, out lost);
		if(lost != null)
		{
			 returned = lost.list;
		}
		else
		{
			 returned = null;
		}
		return hit;
	}

	public void startLud()
	{
		_lud = new Dictionary<string, ListOfStrings>();
		int count = keys.Count;
		while(count-->0)
		{
			try
			{
			lud.Add(keys[count], values[count]);
			}
			catch
			{
				return;
			}
		}
	}
}

/// <summary>
/// Same scheme for (group, item) pairs, keyed in UI by root object name.
/// </summary>
[Serializable]
public class SerializedDictionary3
{
	private Dictionary<string, ListOfStringPair> _lud;

	[SerializeField]
	private List<string> keys = new List<string>();
	
	[SerializeField]
	private List<ListOfStringPair> values = new List<ListOfStringPair>();
	
	public Dictionary<string, ListOfStringPair> lud
	{
		get
		{
			 if(_lud == null)
			{
				startLud();
			}
			return _lud;
		}
	}
	
	public void Remove(string key)
	{
		var ind = keys.IndexOf(key);
		if(ind > -1)
		{
			keys.RemoveAt(ind);
			values.RemoveAt(ind);
			lud.Remove(key);
		}
	}
	
	public void Add(string key, List<StringPair> value)
	{
		var ind = keys.IndexOf(key);
		if(ind==-1)
		{
			keys.Add(key);
			var lostp = new ListOfStringPair(value);
			values.Add(lostp);
			lud[key] = lostp;
		}
		else
		{
			values[ind].list = value;
			lud[key].list = value;
		}
	}
	
	public bool TryGetValue(string key, out List<StringPair> returned)
	{
		ListOfStringPair lostp;
		var hit = lud.TryGetValue(key, out lostp);
		if(lostp != null)
		{
			 returned = lostp.list;
		}
		else
		{
			 returned = null;
		}
		return hit;
	}
	
	public void startLud()
	{
		_lud = new Dictionary<string, ListOfStringPair>();
		int count = keys.Count;
		while(count-->0)
		{
			try
			{
			lud.Add(keys[count], values[count]);
			}
			catch
			{
				return;
			}
		}
	}
}

/// <summary>
/// The constructor replaces the default list with the given reference.
/// </summary>
[Serializable]
public class ListOfStrings
{
	public List<string> list = new List<string>();
	public ListOfStrings(List<string> list)
	{
		this.list = list;
	}
}

[Serializable]
public class ListOfStringPair
{
	public List<StringPair> list = new List<StringPair>();
	public ListOfStringPair(List<StringPair> list)
	{
		this.list = list;
	}
}

/// <summary>
/// In submit, one holds the group name and two holds the item name.
/// </summary>
[Serializable]
public class StringPair
{
	public string one;
	public string two;
	
	public StringPair(string one, string two)
	{
		this.one = one;
		this.two = two;
	}
}
