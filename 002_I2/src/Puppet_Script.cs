/*
 * Gives each game object a pooled lifecycle plus its own scheduler for delayed calls, per-frame
 * updates, event listens, DOTween tweens and input bindings. Static instantiate and preload reuse
 * GameObjects from stacks in a shared cache keyed by resource path or prefab name. Pool parks an
 * object off-screen under a persistent root and pushes it onto its stack, and Unpool re-enables it
 * when it is popped. Whether the Puppet component is enabled follows CheckIfActive, which reads
 * the global game state and the local paused and pooled flags. OnEnable and OnDisable then resume
 * or suspend all the subsystems together.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[Serializable]
public class Puppet : MonoBehaviour
{
	/// <summary>
	/// Shared by every Puppet; the first Awake that finds it null creates the PuppetMaster object.
	/// </summary>
	internal static PuppetMaster puppetMaster;

	internal List<Delay> myDelays = new List<Delay>();
	internal List<PuppetAction> myUpdates = new List<PuppetAction>();

	/// <summary>
	/// Game states in which this puppet is enabled, consulted by CheckIfActive only when
	/// activeState is Multi.
	/// </summary>
	public GameState[] activeStates;
	/// <summary>
	/// Maps a tag to its tween group; created lazily by Tween, and every tween method first checks
	/// it for null.
	/// </summary>
	Dictionary<string, TweenPausedCouple> tweens;

	List<ListenObject> listens;

	/// <summary>
	/// Per tag, the closure that unregisters (Out) or registers (In) an input binding with Inputs;
	/// SuspendControls and UnSuspendControls replay them on disable and enable.
	/// </summary>
	Dictionary<string, System.Action> controlCollectionOut = new Dictionary<string, System.Action>();
	Dictionary<string, System.Action> controlCollectionIn = new Dictionary<string, System.Action>();

	/// <summary>
	/// Snapshot of which behaviours were enabled, taken by SuspendComponents; null means no
	/// snapshot, and then OnEnable leaves component states untouched.
	/// </summary>
	private Dictionary<Behaviour, bool> enabledComponents;


	protected Rigidbody2D rig;
	/// <summary>
	/// Rigidbody state saved by SuspendComponents and put back by UnSuspendComponents.
	/// </summary>
	protected Vector3 vel = Vector3.zero;
	protected float drag;
	protected float angDrag;

	/// <summary>
	/// Key of the cache stack this object returns to when pooled; Pool falls back to the object's
	/// name when it is empty.
	/// </summary>
	[HideInInspector]
	public string poolPath;
	public ChangeSceneReaction onEndGameplay;

	bool paused = false;
	//used wen remapping behaviours, let's store them
	bool pooled;
	/// <summary>
	/// Gathered by UpdateBehavioursInitial; Pool and Unpool toggle all of them, and behaviours
	/// excludes anything in neverPause.
	/// </summary>
	Behaviour[] behaviours;
	Renderer[] renderers;
	Collider[] colliders;

	public int myPlayer;

	/// <summary>
	/// Behaviours filtered out of the behaviours list, so neither suspension nor pooling disables
	/// them.
	/// </summary>
	public Behaviour[] neverPause = new Behaviour[0];

	public Chronos.Timeline time;

	/// <summary>
	/// Root for live spawned objects, created on first use and kept across scene loads; a destroyed
	/// root compares equal to null in Unity, so it is rebuilt.
	/// </summary>
	static Transform _poolGameObject;
	public static Transform gameIstantiated
	{
		get
		{
			if (_poolGameObject == null)
			{
				_poolGameObject = new GameObject().transform;
				_poolGameObject.name = "GameIstantiated";
				UnityEngine.GameObject.DontDestroyOnLoad(_poolGameObject.gameObject);
			}
			return _poolGameObject;
		}
	}

	/// <summary>
	/// Root that parks pooled objects; as a DontDestroyOnLoad parent it keeps them alive across
	/// scene loads.
	/// </summary>
	static Transform _poolGameObjectInactive;
	public static Transform pooledGOs
	{
		get
		{
			if (_poolGameObjectInactive == null)
			{
				_poolGameObjectInactive = new GameObject().transform;
				_poolGameObjectInactive.name = "Pool";
				GameObject.DontDestroyOnLoad(_poolGameObjectInactive.gameObject);
			}
			return _poolGameObjectInactive;
		}
	}
	/// <summary>
	/// Static, so pooled stacks outlive scenes; keys are resource paths or prefab names, shared by
	/// every Puppet.
	/// </summary>
	static Dictionary<string, Stack<GameObject>> cache = new Dictionary<string, Stack<GameObject>>();


	/// <summary>
	/// Creates one instance from Resources, binds it to poolPath and pools it at once, so the next
	/// instantiate with that path pops it instead of loading.
	/// </summary>
	public static void preload(string poolPath)
	{
		GameObject obj = Instantiate( Resources.Load(poolPath) ) as GameObject;
		Puppet myPuppet = obj.GetComponent<Puppet>();
		if(!cache.ContainsKey(poolPath)) cache[poolPath] = new Stack<GameObject>();
		myPuppet.PreparePool(poolPath);
		myPuppet.Pool();
	}

	/// <summary>
	/// Unlike the path overload this skips PreparePool, so the clone is pooled under whatever
	/// poolPath it already has, or else its own name.
	/// </summary>
	public static void preload(GameObject original)
	{
		GameObject obj = Instantiate( original ) as GameObject;
		Puppet myPuppet = obj.GetComponent<Puppet>();
		if(!cache.ContainsKey(original.name)) cache[original.name] = new Stack<GameObject>();
		myPuppet.Pool();
	}

	/// <summary>
	/// Runs only the first time a key is seen unless forced: instantiate and the single preload
	/// both register the key, so preload(go, 3) after either of them does nothing. The count runs
	/// down, so 3 gives three copies and 0 or less gives none.
	/// </summary>
	public static void preload(GameObject original, int number, bool forcePreload = false)
	{
		if(cache.ContainsKey(original.name) && !forcePreload)	return;
		while(number-->0)
		{
			preload( original );
		}
	}
	/// <summary>
	/// Same rule as the prefab overload, keyed by resource path.
	/// </summary>
	public static void preload(string name, int number, bool forcePreload = false)
	{
		if(cache.ContainsKey(name) && !forcePreload)	return;
		while(number-->0)
		{
			preload( name );
		}
	}
	//public so we can instantiate like normal Instantiate()
	public static GameObject instantiate(string poolPath, Vector3 pos, Stack<GameObject> items = null)
	{
		GameObject obj = null;
		// Without a supplied stack the shared cache is searched, and an unseen path gets an empty
		// stack registered for later Pool calls.
		if(items == null)
		{
			if(cache.TryGetValue(poolPath, out items))
			{
				if(items.Count > 0)
					obj = items.Pop();
			}
			else
			{
				cache[poolPath] = new Stack<GameObject>();
			}
		}
		else if(items.Count > 0)
		{
			obj = items.Pop();
		}
		// Unity's bool test also treats a destroyed pooled object as missing, so a fresh one is
		// loaded in its place.
		if(!obj)
		{
			try
			{
				// On any failure here the error is logged, and the returned obj may be null.
				obj = Instantiate( Resources.Load(poolPath) ) as GameObject;
				obj.transform.position = pos;
				//keep it clean in hierarchy
				obj.transform.parent = gameIstantiated;
				// its Pool pushes it back onto this path's stack
				if(obj.GetComponent<Puppet>()) obj.GetComponent<Puppet>().PreparePool(poolPath);
			}
			catch
			{
				Debug.LogError("Cannot find asset " + poolPath);
			}
		}
		else
		{
			obj.transform.position = pos;
			// A popped object is re-enabled through Unpool, which also sends OnInstantiate if it
			// has already started.
			obj.GetComponent<Puppet>().Unpool();
		}
		return obj;
	}
	public static GameObject instantiate(string name, Stack<GameObject> items = null)
	{
		// The default position is the same off-camera spot where Pool parks objects.
		return instantiate(name, new Vector3(-100000,-100000,-100000), items);
	}
	public static GameObject instantiate(GameObject original, Vector3 pos, Stack<GameObject> items = null)
	{
		GameObject obj = null;
		string name = original.name;
		if(items == null)
		{
			if(cache.TryGetValue(name, out items))
			{
				if(items.Count > 0)
					obj = items.Pop();
			}
			else
			{
				cache[name] = new Stack<GameObject>();
			}
		}
		else if(items.Count > 0)
		{
			obj = items.Pop();
		}
		if(!obj)
		{
			//production safe
			if(obj == null) obj = Instantiate(original);
			obj.transform.position = pos;
			//keep it clean in hierarchy
			obj.transform.parent = gameIstantiated;
			// Only a fresh clone is bound here; a popped one keeps its earlier binding.
			if(obj.GetComponent<Puppet>()) obj.GetComponent<Puppet>().PreparePool(name);
		}
		else
		{
			obj.transform.position = pos;
			obj.GetComponent<Puppet>().Unpool();
		}
		return obj;
	}
	public static GameObject instantiate(GameObject original)
	{
		return instantiate(original, new Vector3(-100000,-100000,-100000));
	}
	Stack<GameObject> myStack;
	public GameState activeState = GameState.Play;
	public void Pool()
	{
		// Keeps the same object from being pushed twice onto its stack.
		if(pooled)	return;
		//so everything is supplied with at least base, it can be optimized though
		if(string.IsNullOrEmpty(poolPath))
		{
			poolPath = this.name;
			onEndGameplay = ChangeSceneReaction.Destroy;
		}
		transform.parent = pooledGOs;
		SendMessage("OnPool", SendMessageOptions.DontRequireReceiver);
		//move it out of the camera range
		gameObject.transform.position = new Vector3(-100000,-100000,-100000);

		// Dropping the snapshot first means any OnDisable run below records a fresh one of the
		// current states.
		enabledComponents = null;
		CancelEverything();
		//disable every puppet behaviour or system
		this.enabled = false;

		int i = colliders.Length;
		while(i-->0)
			colliders[i].enabled = false;

		i = renderers.Length;
		while(i-->0)
			renderers[i].enabled = false;

		i = behaviours.Length;
		while(i-->0)
			behaviours[i].enabled =  false;

		// The stack is looked up once and then reused, so changing poolPath later does not move
		// this object to another stack.
		if(myStack == null)
		{
			if(!cache.TryGetValue(poolPath, out myStack))
			{
				cache[poolPath] = new Stack<GameObject>();
			}
			myStack = cache[poolPath];
		}

		myStack.Push(gameObject);
		pooled = true;
	}
	/// <summary>
	/// Returns this puppet's stack, registering an empty one under poolPath if none exists.
	/// </summary>
	public Stack<GameObject> GetStack()
	{
		if(myStack == null)
		{
			if(!cache.TryGetValue(poolPath, out myStack))
			{
				myStack = new Stack<GameObject>();
				cache[poolPath] = myStack;
			}
		}
		return myStack;
	}
	public static Stack<GameObject> GetStack(string poolPath)
	{
		Stack<GameObject> list;
		if(!cache.TryGetValue(poolPath, out list))
		{
			list = new Stack<GameObject>();
			cache[poolPath] = list;
		}
		return list;
	}
	/// <summary>
	/// Subscribes DestroyMe or Pool to the global endGameplay event, as onEndGameplay chooses;
	/// OnDestroy cancels both.
	/// </summary>
	void PreparePool(string poolPath)
	{
		this.poolPath = poolPath;
		switch(onEndGameplay)
		{
		case ChangeSceneReaction.Destroy:
			PuppetMaster.caller.Listen("endGameplay", DestroyMe);
			break;
		case ChangeSceneReaction.Pool:
			PuppetMaster.caller.Listen("endGameplay", Pool);
			break;
		case ChangeSceneReaction.None:
			break;
		}
	}
	void DestroyMe()
	{
		Destroy(this.gameObject);
	}
	/// <summary>
	/// Handles an object that may not have run Start yet: its components are suspended first, and
	/// marking it started makes Start skip OnInstantiate, which Unpool sends instead.
	/// </summary>
	public void UnPoolSpecial()
	{
		//dunno if this is really necessary but better be safe on updatebehaviour optimizations
		if(!started)
		{
			SuspendComponents();
			started = true;
		}
		if(pooled)
		{
			Unpool();
		}
		else CheckIfActive();
	}
	
	/// <summary>
	/// Order matters: the snapshot is cleared before CheckIfActive so an OnEnable it triggers
	/// restores no old states, and only then is every gathered collider, renderer and behaviour
	/// enabled.
	/// </summary>
	void Unpool()
	{
		transform.parent = gameIstantiated;

		paused = false;
		pooled = false;

		enabledComponents = null;
		CheckIfActive();

		int i = colliders.Length;
		while(i-->0)
			colliders[i].enabled = true;
		
		i = renderers.Length;
		while(i-->0)
			renderers[i].enabled = true;
		
		i = behaviours.Length;
		while(i-->0)
			behaviours[i].enabled =  true;

		// Before Start has run, OnInstantiate is left to Start so that it is sent only once.
		if(started)
			SendMessage("OnInstantiate", SendMessageOptions.DontRequireReceiver);
	}
	//done magically when components are added to this puppet via get component... we need this otherwise if something is added
	public void UpdateBehaviours()
	{
		Puppet[] childrens = GetComponentsInChildren<Puppet>();
		if(childrens.Length > 1)
		{
			// Remembers each puppet's parent, this one included, so they can be reattached
			// afterwards.
			Dictionary<Puppet, Transform> perra = new Dictionary<Puppet, Transform>();
			Puppet puppet;
			int i = childrens.Length;
			while(i-->0)
			{
				puppet = childrens[i];
				perra[puppet] = puppet.transform.parent;
				puppet.transform.parent = null;
			}
			UpdateBehavioursInitial();
			i = childrens.Length;
			while(i-->0)
			{
				puppet = childrens[i];
				puppet.transform.parent = perra[puppet];
			}
		}
		else
		{
			UpdateBehavioursInitial();
		}
	}
	/// <summary>
	/// Gathers components, follows game state changes, sets the initial enabled state and, when
	/// poolPath is serialized, subscribes to endGameplay.
	/// </summary>
	protected virtual void Awake()
	{
		//sort of singleton
		if(puppetMaster == null)
		{
			puppetMaster = new GameObject("PuppetMaster", typeof(PuppetMaster)).GetComponent<PuppetMaster>();
		}
		//put him in his bag, dude
		UpdateBehavioursInitial();

		PuppetMaster.caller.Listen("changeGameState", CheckIfActive);
		CheckIfActive();
		if(poolPath != null && poolPath != string.Empty)
			PreparePool(poolPath);
	}
	bool started;
	/// <summary>
	/// Sends OnInstantiate once; if UnPoolSpecial has already set started, this does nothing.
	/// </summary>
	void Start()
	{
		if(started)	return;
		started = true;
		SendMessage("OnInstantiate", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Resumes the tweens, delays, updates and controls that OnDisable suspended, and restores
	/// components only when a snapshot exists.
	/// </summary>
	protected virtual void OnEnable()
	{
		pooled = false;
		UnSuspendTween();
		if(enabledComponents != null)
			UnSuspendComponents();
		UnSuspendWaitToDo();
		UnSuspendUpdate();
		UnSuspendControls();
	}
	protected virtual void OnDisable()
	{
		SuspendTween();
		SuspendComponents();
		SuspendWaitToDo();
		SuspendUpdate();
		SuspendControls();
	}
	/// <summary>
	/// Unsubscribes from the global events that Awake and PreparePool subscribed to.
	/// </summary>
	void OnDestroy()
	{
		CancelEverything();
		PuppetMaster.caller.CancelListen("endGameplay", Pool);
		PuppetMaster.caller.CancelListen("endGameplay", DestroyMe);
		PuppetMaster.caller.CancelListen("changeGameState", CheckIfActive);
	}
	/// <summary>
	/// GetComponentsInChildren includes this Puppet itself, so it sits in behaviours unless it is
	/// listed in neverPause.
	/// </summary>
	void UpdateBehavioursInitial()
	{
		behaviours = GetComponentsInChildren<Behaviour>();
		renderers = GetComponentsInChildren<Renderer>();
		colliders = GetComponentsInChildren<Collider>();

		rig = GetComponent<Rigidbody2D>();
		time = GetComponent<Chronos.Timeline>();

		//remove never pause items from collection
		if(neverPause != null && neverPause.Length > 0)
		{
			behaviours = System.Array.FindAll(behaviours, x => Array.IndexOf(neverPause, x) == -1);
		}
	}

	void SuspendComponents()
	{
		if(enabledComponents == null)
		{
			enabledComponents = new Dictionary<Behaviour, bool>();
		}
		try{
			int i = behaviours.Length;
			Behaviour comp;
			while(i-->0)
			{
				comp = behaviours[i];
				// This Puppet is always recorded as enabled and is never disabled here.
				enabledComponents[comp] = comp.enabled || comp == (this as Behaviour);
				if( comp != (this as Behaviour) )
					comp.enabled = false;
			}
		}catch{}
		if(rig)
		{
			vel = rig.velocity;
			drag = rig.drag;
			angDrag = rig.angularDrag;
			// Huge drag plus Sleep holds the body still while suspended; the velocity is kept so
			// it can be reapplied later.
			rig.drag = 10000f;
			rig.angularDrag = 10000f;
			rig.Sleep();
		}
	}
	void UnSuspendComponents()
	{
		int i = behaviours.Length;
		while(i-->0)
		{
			Behaviour comp = behaviours[i];
			try{
				// Only ever turns components on: one that was disabled in the snapshot but is
				// enabled now stays enabled. A component missing from the snapshot raises
				// KeyNotFoundException, so it is enabled and the lists are re-gathered.
				comp.enabled = enabledComponents[comp] || comp.enabled;
			}catch{
				comp.enabled = true;
				UpdateBehavioursInitial();
			}//never seen a way to avoid some odd bug that cannot be replicated
		}
		if(rig)
		{
			rig.angularDrag = angDrag;
			rig.drag = drag;
			rig.velocity = vel;
			// Reset, so a second restore without a new suspension applies zero velocity.
			vel = Vector3.zero;
			rig.WakeUp();
		}
	}

	//--------------------------------WAIT TO DO-------------------------------
	public void WaitToDo(Action action, int time, string tag = null, UpdatePhase phase = UpdatePhase.Fixed, int priority = 0)
	{
		// A tag makes the delay unique: an existing delay with that tag is destroyed first, and a
		// null action then only cancels it. Inside this method time is the int parameter, which
		// hides the Timeline field.
		if(tag != null)
		{
			Delay knee = GetWaitToDo(tag);
			if(knee != null)
			{
				knee.Destroy();
			}
		}
		if(action == null)	return;
		Delay delayAction = Delay.Get(this, time, action, tag, priority, phase);
		// Created already suspended when the puppet is disabled, so it waits for OnEnable.
		delayAction.suspended = !enabled;
		myDelays.Add( delayAction );
	}
	//we shouldn have deceived user with get and implied remove, now we need to remeove the pretty usefull get having a non removing method (or most of it)
	public Delay GetWaitToDo(string tag)
	{
		// Searches from the end, so with duplicate tags the most recently added delay is returned;
		// a null tag matches untagged delays.
		int i = myDelays.Count;
		while(i-->0)
			if( myDelays[i].tag == tag )
				return myDelays[i];
		return null;
	}
	public void CancelWaitToDo(string tag = null)
	{
		if(tag == null)
		{
			int i = myDelays.Count;
			while(i-- > 0)
				myDelays[i].Destroy(true);
			myDelays.Clear();
		}
		else
		{
			Delay sawya = GetWaitToDo(tag);
			if(sawya != null)
			{
				sawya.Destroy();
			}
		}
	}
	//private cause Puppet doesnt expose an API like set timeScale, slow down or go in slowmo 
	void SuspendWaitToDo(string tag = null)
	{
		// Only the suspended flag is touched; paused, set through PauseWaitToDo, is left as it is.
		int i = myDelays.Count;
		while(i-->0)
		{
			myDelays[i].suspended = true;
		}
	}
	public void PauseWaitToDo(string tag = null)
	{
		if(tag == null)
		{
			int i = myDelays.Count;
			while(i-->0)
			{
				myDelays[i].paused = true;
			}
		}
		else
		{
			Delay delay = GetWaitToDo( tag );
			if(delay != null)
			{
				delay.paused = true;
			}
		}
	}
	void UnSuspendWaitToDo()
	{
		int i = myDelays.Count;
		while(i-->0)
		{
			myDelays[i].suspended = false;
		}
	}
	public void UnPauseWaitToDo(string tag = null)
	{
		if(tag == null)
		{
			int i = myDelays.Count;
			while(i-->0)
			{
				myDelays[i].paused = false;
			}
		}
		else
		{
			Delay delay = GetWaitToDo( tag );
			if(delay != null)
			{
				delay.paused = false;
			}
		}
	}

	//--------------------------------UPDATE-------------------------------
	public void SetUpdate(Action action, string tag, UpdatePhase phase = UpdatePhase.Update, int priority = 0)
	{
		// The same-tag update is removed and destroyed first, so these setters keep at most one
		// entry per tag; a null action only cancels.
		PuppetAction updateAction = GetAndRemoveUpdate(tag);
		if(updateAction != null)
		{
			updateAction.Destroy();
		}
		if(action == null)	return;
		updateAction = PuppetAction.Get(action, priority, tag, phase);
		updateAction.suspended = !enabled;
		myUpdates.Add( updateAction );
	}
	public void SetLimitedUpdate(Action action, string tag, int numFrames, UpdatePhase phase = UpdatePhase.Update, int priority = 0)
	{
		PuppetAction updateAction = GetAndRemoveUpdate(tag);
		if(updateAction != null)
		{
			updateAction.Destroy();
		}
		if(action == null)	return;
		PuppetLimitedAction limitedAction = PuppetLimitedAction.Get(this, action, priority, tag, phase);
		// time holds the frame count for the limited action.
		limitedAction.time = numFrames;
		limitedAction.suspended = !enabled;
		myUpdates.Add( limitedAction );
	}
	PuppetAction GetUpdate(string tag)
	{
		int i = myUpdates.Count;
		while(i-->0)
			if( myUpdates[i].tag == tag )
				return myUpdates[i];
		return null;
	}
	PuppetAction GetAndRemoveUpdate(string tag)
	{
		int i = myUpdates.Count;
		while(i-->0)
			if( myUpdates[i].tag == tag )
			{
				var punch = myUpdates[i];
				myUpdates.RemoveAt(i);
				return punch;
			}
		return null;
	}
	public void CancelUpdate(string tag = null)
	{
		//once upon a time Cancel(null) was to be considered not intentioned and it was replaced by CancelAll(), looks like was a bad idea
		if(tag == null)
		{
			int i = myUpdates.Count;
			while(i-- > 0)
				myUpdates[i].Destroy();
			myUpdates.Clear();
		}
		else
		{
			PuppetAction element = GetAndRemoveUpdate(tag);
			if(element != null)
			{
				element.Destroy();
			}
		}
	}
	//private cause Puppet doesnt expose an API like set timeScale, slow down or go in slowmo 
	void SuspendUpdate()
	{
		int i = myUpdates.Count;
		while(i-->0)
		{
			myUpdates[i].suspended = true;
		}
	}
	public void PauseUpdate(string tag = null)
	{
		if(tag == null)
		{
			int i = myUpdates.Count;
			while(i-->0)
			{
				myUpdates[i].paused = true;
			}
		}
		else
		{
			PuppetAction update = GetUpdate( tag );
			if(update != null)
			{
				update.paused = true;
			}
		}
	}
	void UnSuspendUpdate()
	{
		int i = myUpdates.Count;
		while(i-->0)
		{
			myUpdates[i].suspended = false;
		}
	}
	public void UnPauseUpdate(string tag = null)
	{
		if(tag == null)
		{
			int i = myUpdates.Count;
			while(i-->0)
			{
				myUpdates[i].paused = false;
			}
		}
		else
		{
			PuppetAction update = GetUpdate( tag );
			if(update != null)
			{
				update.paused = false;
			}
		}
	}

	//--------------------------------CALLER-------------------------------
	public void Listen<T>(string toListen, Action<T> action)
	{
		if(listens == null)	listens = new List<ListenObject>();
		// Subscribes on PuppetMaster.gameCaller and keeps the returned signal so CancelListen can
		// detach it; the global events Awake uses go through PuppetMaster.caller instead.
		ListenObject listenObject = ListenObject.Get(PuppetMaster.gameCaller.Listen(toListen, action), toListen);
		listens.Add(listenObject);
	}
	public void Listen(string toListen, Action action)
	{
		if(listens == null)	listens = new List<ListenObject>();
		ListenObject listenObject = ListenObject.Get(PuppetMaster.gameCaller.Listen(toListen, action), toListen);
		listens.Add(listenObject);
	}
	public void CancelListen(string toListen, Action action)
	{
		if(listens == null)	return;
		// Matches the event name and a delegate equal to the one passed, so the same method and
		// target must be given.
		ListenObject element = listens.Find(x => 
		                                    x.listen == toListen 
		                                    && x.signal.act == (Delegate)action);
		//if cancel is called from 2 different instances
		if(element == null)	return;
		element.Delete();
		listens.Remove(element);
	}
	public void CancelListen<T>(string toListen, Action<T> action)
	{
		if(listens == null)	return;
		ListenObject element = listens.Find(x => 
		                                    x.listen == toListen 
		                                    && x.signal.act == (Delegate)action);
		//if cancel is called from 2 different instances
		if(element == null)	return;
		element.Delete();
		listens.Remove(element);
	}
	//this is the main use should call
	public void CancelListen()
	{
		// Deletes every handle; ListenObject.Delete returns each one to its shared stack.
		if(listens == null)	return;
		int i = listens.Count;
		while(i-- > 0)
		{
			listens[i].Delete();
		}
		listens.Clear();
	}
	//--------------------------------DOTWEEN-------------------------------
	/**Saves a tween as a tweenMaster's child, tweenMaster's gets auto-killed after each children's OnComplete, ensuring to kill everything at the end of the animation, this allows to have an handle to the last tween and modify it while all are still looping**/
	public void Tween(string tag, params DG.Tweening.Tween[] tweens)
	{
		if(this.tweens == null)
			this.tweens = new Dictionary<string, TweenPausedCouple>();

		// Reusing a tag first kills the old group, so the Add below never meets a duplicate key.
		if(this.tweens.ContainsKey(tag))
			CancelTween(tag);

		int i = tweens.Length;
		DG.Tweening.Tween master = null;
		while(i-->0)
		{
			// The master ends up as the tween with the longest duration plus delay, with loops
			// counted; every tween other than the master loses auto-kill. Example: 2s with 0.5s delay
			// beats 2s with none.
			if(master != null)
			{
				//check for the longest
				if(master.Duration(true) + master.Delay() < tweens[i].Duration(true) + tweens[i].Delay())
				{
					master.SetAutoKill(false);
			    	master = tweens[i];
				}
				else tweens[i].SetAutoKill(false);
			}
			else master = tweens[i];
			// The timeline's scale is copied once, when the group is created.
			if(time)
				tweens[i].timeScale = time.timeScale;
		}
		// Needs at least one tween, or master is still null here. When the master is killed,
		// including by auto-kill on completion, the group is removed and the other tweens are
		// killed.
		master.OnKill(()=>
		              {
			CancelTween(tag);
		});

		// A disabled puppet starts its group suspended.
		TweenPausedCouple couple = TweenPausedCouple.Get(tweens, master, !enabled);
		this.tweens.Add(tag, couple);
	}
	//should be in a tweeningPauser class
	public void CancelTween(string tag = null)
	{
		if(tweens == null)	return;
		
		if(tag == null)
		{
			foreach(var couple in tweens.Values)
				couple.Kill();
			tweens.Clear();
		}
		else
		{
			TweenPausedCouple element;
			if(tweens.TryGetValue(tag, out element))
			{
				// Removed before Kill; Kill also clears the master's OnKill, so killing the master
				// does not call back into CancelTween.
				tweens.Remove(tag);
				element.Kill();
			}
		}
	}
	///change how tweens run, danger of breaking animations that re-play every arbitrary fixed deltatime, better scale them on the fly
	//this shall be protected and should be the furthest way possible to bypass timeline (and also not supposed to be ever the way)
	public void changeTweenTimeScale(float scale)
	{
		if(tweens == null)	return;

		foreach(TweenPausedCouple couple in tweens.Values)
		{
			DG.Tweening.Tween[] tween = couple.tween;
			int i = tween.Length;
			while(i-->0)
			{
				// Keeps each tween's direction: with scale 0.5 a tween at -1 becomes -0.5, and one
				// at 1 becomes 0.5.
				if(tween[i].timeScale >= 0)
					tween[i].timeScale = scale;
				else
					tween[i].timeScale = -scale;
			}
		}
	}
	public void PauseTween(string tag = null)
	{
		if(tweens == null)	return;
		
		if(tag == null)
		{
			// Pausing is separate from suspension, so OnEnable does not resume a tween that was
			// paused here.
			foreach(var couple in tweens.Values)
				couple.paused = true;
		}
		else
		{
			TweenPausedCouple element;
			if(tweens.TryGetValue(tag, out element))
			{
				element.paused = true;
			}
		}
	}
	public void UnPauseTween(string tag = null)
	{
		if(tweens == null)	return;
		
		if(tag == null)
		{
			foreach(var couple in tweens.Values)
				couple.paused = false;
		}
		else
		{
			TweenPausedCouple element;
			if(tweens.TryGetValue(tag, out element))
			{
				element.paused = false;
			}
		}
	}
	private void SuspendTween(string tag = null)
	{
		if(tweens == null)	return;
		
		foreach(var couple in tweens.Values)
			couple.suspended = true;
	}
	private void UnSuspendTween(string tag = null)
	{
		if(tweens == null)
		return;
		
		foreach(var couple in tweens.Values)
			couple.suspended = false;
	}

	//--------------------------------CONTROL-------------------------------
	bool hasControl;
	/// <summary>
	/// Registers with Inputs now if the puppet is enabled, and keeps closures to register again on
	/// OnEnable and to unregister on OnDisable or UnRegisterControl; any earlier binding with the
	/// same tag is removed first.
	/// </summary>
	public void RegisterControl(InputPhase phase, ControllerButton input, Action action, string tag, int firstRepeatCooldown = 30, int repeatCooldown = 15)
	{
		hasControl = true;

		UnRegisterControl(tag);

		controlCollectionIn[tag] = ()=>
		{
			Inputs.RegisterControl(phase, input, myPlayer, action, firstRepeatCooldown, repeatCooldown);
		};
		// With a null action the register closure is still stored but not run now, and no
		// unregister closure is kept, so UnRegisterControl cannot drop that tag and every OnEnable
		// runs it.
		if( action != null)
		{
			if(enabled) controlCollectionIn[tag]();

			controlCollectionOut[tag] = ()=>
			{
				Inputs.UnRegisterControl(phase, input, myPlayer, action);
			};
		}
	}
	/// <summary>
	/// Works like the ControllerButton overload but for keyboard keys, and this binding is not tied
	/// to myPlayer.
	/// </summary>
	public void RegisterControl(InputPhase phase, KeyCode input, Action action, string tag, int firstRepeatCooldown = 30, int repeatCooldown = 15)
	{
		hasControl = true;

		UnRegisterControl(tag);
		
		controlCollectionIn[tag] = ()=>
		{
			Inputs.RegisterControl(phase, input, action, firstRepeatCooldown, repeatCooldown);
		};
		//unity3d kinda retro-compatibility, actions that aren't unregistered in the original call
		if( action != null)
		{
			if(enabled) controlCollectionIn[tag]();

			controlCollectionOut[tag] = ()=>
			{
				Inputs.UnRegisterControl(phase, input, action);
			};
		}
	}
	/// <summary>
	/// Runs the unregister closure before forgetting both closures; tags without one are ignored.
	/// </summary>
	public void UnRegisterControl(string tag)
	{
		System.Action outAction;
		if (controlCollectionOut.TryGetValue(tag, out outAction)) 
		{
			controlCollectionOut[tag] ();
			controlCollectionOut.Remove(tag);
			controlCollectionIn.Remove(tag);		
		}
	}
	void SuspendControls()
	{
		// Skips the loop until some control has been registered.
		if(hasControl)
			foreach( var function in controlCollectionOut.Values )
				function ();
	}
	void UnSuspendControls()
	{
		if(hasControl)
			foreach( var function in controlCollectionIn.Values )
				function ();
	}
	//--------------------------------OBSOLETE (maybe)-------------------------------
	public void Pause()
	{
		paused = true;
		CheckIfActive();
	}
	public void Resume()
	{
		paused = false;
		CheckIfActive();
	}
	internal void RemoveDelay(Delay delay)
	{
		myDelays.Remove(delay);
	}
	
	/// <summary>
	/// Sets the enabled state, and through OnEnable/OnDisable the subsystems. Paused or pooled
	/// always disables; Player1 always enables; Multi enables if the current game state is in
	/// activeStates; otherwise the current state must equal activeState. Example: activeState Play
	/// enables only while PuppetMaster.gameState is Play.
	/// </summary>
	public void CheckIfActive()
	{
		GameState actualState = PuppetMaster.gameState;
		if(paused || pooled)
		{
			this.enabled = false;
			return;
		}
		if(activeState == GameState.Player1)
		{
			this.enabled = true;
			return;
		}
		if(activeState == GameState.Multi)
		{
			int i = activeStates.Length;
			while(i-->0)
			{
				if(activeStates[i] == actualState)
				{
					this.enabled = true;
					return;
				}
			}
			this.enabled = false;
		}
		else
		{
			this.enabled = (actualState == activeState);
		}
	}
	/// <summary>
	/// Tears down all runtime work but keeps the control closures, which SuspendControls only
	/// unregisters, so they come back on the next OnEnable.
	/// </summary>
	public void CancelEverything()
	{
		CancelListen();
		CancelTween();
		CancelUpdate();
		CancelWaitToDo();
		SuspendControls();
	}
}
/// <summary>
/// Pooled handle linking an event name to its signal. Delete nulls the signal's action, unless the
/// signal was cancelled and reused meanwhile, and returns the handle to a shared stack.
/// </summary>
class ListenObject
{
	public string listen;
	public Puppet pup;
	Caller gameCaller;
	public Signal signal;
	Delegate act;

	private static Stack<ListenObject> cache = new Stack<ListenObject>();

	public static ListenObject Get(Signal signal, string toListen)
	{
		ListenObject instance = null;
		if (cache.Count>0)
			instance = cache.Pop();
		else
			instance = new ListenObject();
		instance.signal = signal;
		instance.act = signal.act;
		instance.listen = toListen;
		return instance;
	}
	internal void Delete()
	{
		if (signal.act == act) signal.act = null;
		// A deleted handle must not be used again, since Get may hand it out to another listener.
		cache.Push(this);
	}
}
