/*
 * Tracks one mission or achievement: its progress toward `goal`, its state, and its listeners for
 * named events on `MissionMaster2.caller`. Chained Set methods register triggers, checks and
 * gameplay hooks. The `state` setter drives activation. Entering achievement or selected
 * subscribes the triggers and queues per-frame actions, and leaving those states undoes it.
 * Trigger callbacks add to or set `progress`, which is clamped and gated, and then `Verify` runs
 * the check chain and may mark the mission accomplished. Per-frame actions of all missions share
 * one static list, run by a coroutine on a hidden shared host object, and `Initialize` snapshots
 * the data that `CompleteReset` later restores.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;


using UnityEngine;

using Stores;


public class Mission2 {

	/// <summary>
	/// Shared host for the update loop and delay coroutines, created lazily by whichever mission
	/// needs it first.
	/// </summary>
	protected static MonoBehaviour _go;
	/// <summary>
	/// Per-frame actions tied to the base layer: queued by `BaseActivate` and removed by
	/// `BaseDeactivate`, whatever `active` is.
	/// </summary>
	private List<Action> baseActions=null;
	/// <summary>
	/// Per-frame actions that run only while `active`; `Activate` copies them into `liveActions`
	/// and `Deactivate` removes them.
	/// </summary>
	private List<Action> actions=null;
	/// <summary>
	/// Static list run at the end of every frame by `UpdateAll`, holding entries from all missions
	/// at once.
	/// </summary>
	private static List<Action> liveActions;

	public Dictionary<object,object> customData;
	public bool failed=false;


	/// <summary>
	/// Listened to while the base layer is on, that is in achievement or selected state and not
	/// paused; holds activate and reset triggers.
	/// </summary>
	private Dictionary<string,Action> baseCustomTriggers;
	/// <summary>
	/// These and the float triggers below are listened to only between `Activate` and `Deactivate`.
	/// </summary>
	private Dictionary<string,Action> customTriggers;
	private Dictionary<string,System.Action<float>> customTriggersFloat;

	/// <summary>
	/// Starts as `goalReached`; each `SetVerification` call wraps the previous check.
	/// </summary>
	protected Func<Mission2,bool> verification;

	private Caller _caller=null;

	//OPTIONS
	public float goal=1;
	public string id;
	public string title;
	public string trigger="";
	public string type="normal";

	public string description;
	private string[] _lockIds=null;
	private Mission2Data originalData;
	protected Mission2Data _data;
	/// <summary>
	/// Left at -123456789, the mission is treated as an achievement: `Initialize` gives it
	/// achievement state, `SetNewData` gives slotIndex -10, and it answers "submitAll".
	/// </summary>
	public int level=-123456789;
	public string group="";

	private Mission2State initialState;

	private MissionSlot2 slot;
	protected bool hasCustomActivate=false;
	public bool active=false;
	protected Action onStartGameplay;
	protected Action onEndGameplay;
	protected Action onPauseGameplay;
	protected Action onResumeGameplay;
	protected bool isPaused=false;
	private bool wasActive=false;
	public int tier=1;
	/// <summary>
	/// Set for 0.02 s after `Activate` when a custom activate trigger exists and premature
	/// deactivation is blocked.
	/// </summary>
	private bool cannotBeDeactivated=false;
	private bool preventPrematureDeactivation = false;
	/// <summary>
	/// When true, `OnSet` never lowers progress.
	/// </summary>
	private bool keepMax = true;
	/// <summary>
	/// Gate run before each progress write; a false result drops the write and skips `Verify`.
	/// </summary>
	private Func<Mission2, bool> incrementVerification;
	private bool baseActive=false;
	public string picture;
	private int numCall=0;

	public Mission2 (string id,string trigger="", float goal=1,int level=-123456789, string group="", int tier=1)
	{
		this.id=id;
		this.trigger=trigger;
		this.goal=goal;
		
		this.level=level;
		this.group=group;
		this.tier=tier;

		verification=goalReached;
		incrementVerification=(x)=>true;
	
		// Registration happens before `SetNewData`, so `data` is still null during `AddMission`.
		MissionMaster2.AddMission (this);

		// Level missions turn pause and resume into a shutdown and restore of their listeners;
		// achievements instead resend their data whenever "submitAll" is raised.
		if (level != -123456789){
			onResumeGameplay += ResumeMission;
			onPauseGameplay += PauseMission;
		}else{
			MissionMaster2.caller.Listen("submitAll",CallAchievement);
		}
		SetNewData ();
		if (!id.Contains ("initialMission")) {
			// The tier lookup is evaluated here, so a later change of `tier` does not change the
			// stored count.
			SetCustomData ("numTokens", FindNumTokens);
		} else {
			SetCustomData ("numTokens", 1);
		}
	}

	/// <summary>
	/// Updates added here are not live until the next `Activate`; one added while already active
	/// waits for a deactivate/activate cycle.
	/// </summary>
	public void AddUpdate(Action<Mission2> update){
		EnsureUpdateLoop();
		if (actions == null) {
			actions=new List<Action>();
		}
		actions.Add(()=>update(this));
	}

	/// <summary>
	/// The host survives scene loads, and the loop starts only once, when `liveActions` is first
	/// created.
	/// </summary>
	private static void EnsureUpdateLoop(){
		if (_go == null) {
			_go=new GameObject().AddComponent<MonoBehaviour>();
			UnityEngine.Object.DontDestroyOnLoad(_go);
		}
		if (liveActions == null) {
			liveActions=new List<Action>();
			_go.StartCoroutine(UpdateAll());
		}
	}

	/// <summary>
	/// Iterates backwards from the count taken at the start of the pass; the bounds check skips
	/// slots emptied when an action removes entries, e.g. with 3 entries, if entry 2 removes two,
	/// index 1 is skipped because Count is 1.
	/// </summary>
	private static IEnumerator UpdateAll(){
		while (true) {
			yield return new WaitForEndOfFrame();
			int i=liveActions.Count;
			while(i-->0){//the action might be deleted inside the action
				if(i < liveActions.Count){
					liveActions[i]();
				}
			}
		}
	}

	/// <summary>
	/// Runs the callback with this mission after `time` seconds on the shared host.
	/// </summary>
	protected void AddDelay(Action<Mission2> action,float time){
		if (_go == null) {
			_go=new GameObject().AddComponent<MonoBehaviour>();
		}
		_go.StartCoroutine (DelayAction (time, ()=>action(this)));
	}

	private static IEnumerator DelayAction(float time, Action action){
		yield return new WaitForSeconds (time);
		action ();
	}

	public Mission2State state{
		get{return data.state;}
		set{
			// `a` and `b` say whether the old and new states are in the active set, achievement or
			// selected; only a crossing of that boundary starts or stops listeners. E.g. locked to
			// selected calls `Activate` (when no custom activate trigger is set) and
			// `BaseActivate`.
			bool a=data.state == Mission2State.achievement || data.state == Mission2State.selected;
			bool b=value == Mission2State.achievement || value == Mission2State.selected;
			if (a && !b) {//change from (achievement || selected) to NOT (achievemnt || selected)
				Deactivate();
				BaseDeactivate();
			}else if(!a && b) {
				// With a custom activate trigger, the normal layer waits for that trigger, and the
				// base layer only starts listening for it.
				if(!hasCustomActivate){
					Activate();
				}
				BaseActivate();
			}
			// Only available missions answer the "GetAvailableMissions" echo.
			if(data.state == Mission2State.available && value != Mission2State.available){
				MissionMaster2.caller.CancelListenEcho<Mission2>("GetAvailableMissions",ReturnIfAvailable);
			}else if(data.state != Mission2State.available && value == Mission2State.available){
				MissionMaster2.caller.ListenEcho<Mission2>("GetAvailableMissions",ReturnIfAvailable);
			}
			// Written last so the comparisons above saw the old state.
			data.state=value;
		}
	}

	/// <summary>
	/// The `baseActive` guard makes repeat calls harmless; the flag is cleared either way.
	/// </summary>
	private void BaseDeactivate(){
		if (baseActive) {
			if (baseCustomTriggers != null) {
				foreach (KeyValuePair<string, System.Action> item in baseCustomTriggers) {
					MissionMaster2.caller.CancelListen(item.Key, item.Value);
				}
			}
			if(baseActions!=null && liveActions!=null){
				int i=baseActions.Count;
				while(i-->0){//the action might be deleted inside the action
					liveActions.Remove(baseActions[i]);
				}
			}
		}
		baseActive=false;
	}

	/// <summary>
	/// The `baseActive` guard stops a second subscription of the same base triggers and actions.
	/// </summary>
	private void BaseActivate(){
		if (!baseActive) {
			if (baseCustomTriggers != null) {
				foreach (KeyValuePair<string, System.Action> item in baseCustomTriggers) {
					MissionMaster2.caller.Listen(item.Key,item.Value);
				}
			}
			if(baseActions!=null){
				if(liveActions == null){
					EnsureUpdateLoop();
				}
				int i=baseActions.Count;
				while(i-->0){//the action might be deleted inside the action
					liveActions.Add(baseActions[i]);
				}
			}
		}
		baseActive=true;
	}

	public float progress{
		get{return data.progress;}
		set{
			// Clamped to [0, goal]: with goal 5 and progress 4, adding 3 stores 5, and a negative
			// value stores 0.
			value=Mathf.Clamp(value,0,goal);
			if(incrementVerification(this)){
				data.progress=value;
				Verify();
			}
		}
	}

	protected void Verify(){
		// Read before `Achieved` switches the state to accomplished, so an achievement still
		// reports itself on the pass that completes it.
		bool normalAchieve=data.state == Mission2State.achievement;
		// Runs whenever verification passes, even if the mission is already accomplished.
		if(verification(this)){
			Achieved();
		}
		if(normalAchieve){
			CallAchievement();
		}else if(data.state == Mission2State.selected || data.state == Mission2State.accomplished){
			caller.Call("UpdateProgress");
		}
	}

	private void CallAchievement(){
		if (MissionMaster2.UpdateAchievementCallback != null) {
			MissionMaster2.UpdateAchievementCallback(data);
		}
	}

	/// <summary>
	/// Once paired, events go to the slot's caller; otherwise to a private `Caller` created on
	/// first use.
	/// </summary>
	public Caller caller{
		get{
			if(slot!=null){
				return slot.caller;
			}
			if(_caller == null){
				_caller=new Caller();
			}
			return _caller;
		}
	}

	public string[] lockIds{
		get{
			return _lockIds;
		}
	}

	public Mission2Data data{
		get{return _data;}
	}
	
	private bool available{
		get{ return state == Mission2State.available;}
	}
	
	public virtual float amountLeft{
		get{return goal - progress;}
	}
	
	/// <summary>
	/// E.g. progress 1 with goal 4 gives 0.25.
	/// </summary>
	public virtual float progressPercent{
		get{return progress / goal;}
	}

	/// <summary>
	/// Replaces `data` with a fresh object. On reload the old state is written raw into it, and
	/// `initialState` is then assigned through the setter so transitions are computed from that
	/// state. E.g. selected to available deactivates and starts answering "GetAvailableMissions".
	/// </summary>
	public void SetNewData(){
		bool isReload=false;
		Mission2State prevState=Mission2State.locked;
		if (data != null) {
			isReload=true;
			prevState=data.state;
		}
		_data=new Mission2Data ();
		data.id = id;
		if (level != -123456789) {
			data.slotIndex=-100;
		}else{
			data.slotIndex=-10;
		}
		if (isReload) {
			data.state=prevState;
			state=initialState;
		}
	}

	private int FindNumTokens{
		get{
			// Tiers 1 to 5 map to fixed counts, and any other tier gets 1.
			switch (tier) {
			case 1: return 7;
			case 2: return 10;
			case 3: return 15;
			case 4: return 25;
			case 5: return 50;
			default: return 1;
			}

		}
	}
	
	/// <summary>
	/// Remembers `active` so `ResumeMission` restores only what was on; the base layer is always
	/// stopped.
	/// </summary>
	public void PauseMission(){
		isPaused=true;
		wasActive=active;
		if(active){
			Deactivate();
		}
		BaseDeactivate();
	}
	
	/// <summary>
	/// Restarts the base layer whatever the current state is.
	/// </summary>
	public void ResumeMission(){
		isPaused=false;
		if(wasActive){
			Activate();
		}
		BaseActivate();
	}
	
	/// <summary>
	/// Replaces any earlier start hook. With a custom activate trigger, it also deactivates, so the
	/// trigger has to fire again each session.
	/// </summary>
	public Mission2 ResetOnStartGameplay(){
		if (hasCustomActivate) {
			onStartGameplay = () => {Reset();Deactivate();};
		} else {
			onStartGameplay = Reset;
		}
		return this;
	}

	/// <summary>
	/// Chains hooks so they run in the order they were added, unlike the end, pause and resume
	/// setters below, which replace.
	/// </summary>
	public Mission2 OnStartGameplay(Action<Mission2> action){
		if (onStartGameplay == null) {
			onStartGameplay = () => action(this);
		} else {
			var act = onStartGameplay;
			onStartGameplay = () => {act(); action(this);};
		}
		return this;
	}

	public Mission2 SetCustomData(object key, object value){
		if (customData == null) {
			customData = new Dictionary<object, object> ();
		}
		customData [key] = value;
		return this;
	}
	public Mission2 OnEndGameplay(Action<Mission2> action){
		onEndGameplay=() => action(this);
		return this;
	}
	
	public Mission2 OnResumeGameplay(Action<Mission2> action){
		onResumeGameplay=() => action(this);
		return this;
	}
	
	public Mission2 OnPauseGameplay(Action<Mission2> action){
		onPauseGameplay=() => action(this);
		return this;
	}

	/// <summary>
	/// Answer to the "GetAvailableMissions" echo; returns null when the mission is not available.
	/// </summary>
	private Mission2 ReturnIfAvailable(){
		if (available) {
			return this;
		}
		return null;
	}

	/// <summary>
	/// Does nothing when already active. The trigger name adds 1, trigger+"ISUFFIX" adds its float
	/// and trigger+"SSUFFIX" sets progress to it.
	/// </summary>
	public virtual void Activate(){
		if (!active) {
			if (customTriggers != null) {
				foreach (KeyValuePair<string, System.Action> item in customTriggers) {
					MissionMaster2.caller.Listen(item.Key,item.Value);
				}
			}
			if (customTriggersFloat != null) {
				foreach (KeyValuePair<string, System.Action<float>> item in customTriggersFloat) {
					MissionMaster2.caller.Listen<float>(item.Key,item.Value);
				}
			}
			MissionMaster2.caller.Listen(trigger,OnIncrementOne);
			MissionMaster2.caller.Listen<float>(trigger + "ISUFFIX",OnIncrement);
			MissionMaster2.caller.Listen<float>(trigger + "SSUFFIX",OnSet);
			caller.Call("activate");
			active=true;
			// Holds off `Deactivate` briefly so a deactivate trigger arriving just after
			// activation is ignored.
			if (hasCustomActivate && preventPrematureDeactivation) {
				cannotBeDeactivated=true;
				AddDelay(x=>cannotBeDeactivated=false,0.02f);
			}
			if(actions!=null){
				int i=actions.Count;
				while(i-->0){//the action might be deleted inside the action
					liveActions.Add(actions[i]);
				}
			}
		}
	}

	private void OnIncrementOne(){
		OnIncrement (1);
	}

	/// <summary>
	/// With `keepMax`, setting 3 while progress is 5 leaves 5; unlike `OnIncrement`, this is not
	/// skipped while paused.
	/// </summary>
	private void OnSet(float set){
		progress = keepMax ? Mathf.Max(set,progress) : set;
	}

	private void OnIncrement(float inc){
		if (isPaused) {
			return;
		}
		progress+=inc;
	}

	/// <summary>
	/// Moving from selected to accomplished leaves the active set, so the setter deactivates the
	/// mission.
	/// </summary>
	public void Achieved(){
		state = Mission2State.accomplished;
		caller.Call("UpdateProgress");
	}

	/// <summary>
	/// Mirror of `Activate`; ignored while inactive or during the short hold after a custom
	/// activation.
	/// </summary>
	public virtual void Deactivate(){
		if (cannotBeDeactivated || !active) {
			return;
		}
		if (customTriggers != null) {
			foreach (KeyValuePair<string, System.Action> item in customTriggers) {
				MissionMaster2.caller.CancelListen(item.Key,item.Value);
			}
		}
		if (customTriggersFloat != null) {
			foreach (KeyValuePair<string, System.Action<float>> item in customTriggersFloat) {
				MissionMaster2.caller.CancelListen<float>(item.Key,item.Value);
			}
		}
		MissionMaster2.caller.CancelListen(trigger,OnIncrementOne);
		MissionMaster2.caller.CancelListen<float>(trigger + "ISUFFIX",OnIncrement);
		MissionMaster2.caller.CancelListen<float>(trigger + "SSUFFIX",OnSet);
		caller.Call("deactivate");
		active=false;
		if(actions!=null){
			int i=actions.Count;
			while(i-->0){//the action might be deleted inside the action
				liveActions.Remove(actions[i]);
			}
		}
	}

	/// <summary>
	/// Stores the ids and forces the locked state through the setter, so an active mission is shut
	/// down.
	/// </summary>
	public Mission2 SetLock(params string[] lockIds){
		this._lockIds=lockIds;
		state = Mission2State.locked;
		return this;
	}

	public Mission2 SetType(string type){
		this.type=type;
		return this;
	}

	/// <summary>
	/// The new check gets the mission and the previous chain's result, e.g. (m, prev) =&gt; prev
	/// &amp;&amp; m.failed == false.
	/// </summary>
	public Mission2 SetVerification(Func<Mission2,bool,bool> verification){
		Func<Mission2,bool> act = this.verification;
		this.verification=x=>verification(x,act(x));
		return this;
	}

	public Mission2 SetIncrementVerification(Func<Mission2,bool> verification){
		incrementVerification=verification;
		return this;
	}

	public Mission2 SetDescription(string description){
		this.description=description;
		return this;
	}

	/// <summary>
	/// Custom variables are kept as parallel name and value lists in `data`; reading or writing an
	/// unknown name first appends it with 0.
	/// </summary>
	public float this[string i]{
		get{
			if (data.customVarsKeys == null) {
				data.customVarsKeys=new List<string>(4);
				data.customVarsValues=new List<float>(4);
			}
			int index=data.customVarsKeys.IndexOf(i);
			if(index == -1){
				index=data.customVarsKeys.Count;
				data.customVarsKeys.Add(i);
				data.customVarsValues.Add(0);
			}
			return data.customVarsValues[index];
		}
		set{
			if (data.customVarsKeys == null) {
				data.customVarsKeys=new List<string>(4);
				data.customVarsValues=new List<float>(4);
			}
			int index=data.customVarsKeys.IndexOf(i);
			if(index == -1){
				index=data.customVarsKeys.Count;
				data.customVarsKeys.Add(i);
				data.customVarsValues.Add(0);
			}
			data.customVarsValues[index]=value;
		}
	}

	/// <summary>
	/// The activate trigger is heard while in the base layer; the deactivate trigger is heard only
	/// while active.
	/// </summary>
	public Mission2 SetActivateDeactivateTrigger(string activateTrigger,string deactivateTriggers,bool deactivateOnFinishGameplay=true, bool preventPrematureDeactivation=false){
		SetCustomTriggerBase (activateTrigger, x => x.Activate ());
		SetCustomTrigger (deactivateTriggers, x => x.Deactivate ());
		hasCustomActivate=true;
		this.preventPrematureDeactivation = preventPrematureDeactivation;
		if (deactivateOnFinishGameplay) {
			OnEndGameplay(x => x.Deactivate());
		}
		return this;
	}

	public Mission2 SetActivateTrigger(string activateTrigger,bool deactivateOnFinishGameplay=true, bool preventPrematureDeactivation=false){
		SetCustomTriggerBase (activateTrigger, x => x.Activate ());
		hasCustomActivate=true;
		this.preventPrematureDeactivation = preventPrematureDeactivation;
		if (deactivateOnFinishGameplay) {
			OnEndGameplay(x => x.Deactivate());
		}
		return this;
	}

	/// <summary>
	/// When a custom activate trigger already exists, auto-activation at gameplay start is dropped,
	/// so call order matters.
	/// </summary>
	public Mission2 SetDeactivateTrigger(string deactivateTriggers,bool activateOnBeginGameplay=true){
		if (hasCustomActivate) {
			activateOnBeginGameplay=false;
		}
		SetCustomTrigger (deactivateTriggers, x => x.Deactivate ());
		if (activateOnBeginGameplay) {
			OnStartGameplay(x => x.Activate());
		}
		return this;

	}

	public Mission2 SetTitle(string title){
		this.title=title;
		return this;
	}

	public Mission2 SetPicture(string picture){
		this.picture=picture;
		return this;
	}

	public Mission2 SetResetTrigger(string trigger){
		SetCustomTriggerBase (trigger, x => x.Reset ());
		return this;
	} 

	public Mission2 SetKeepMax(bool keepMax){
		this.keepMax = keepMax;
		return this;
	}

	/// <summary>
	/// Runs every frame, but only while active.
	/// </summary>
	public Mission2 SetVerificationUpdate(Action<Mission2> update){
		AddUpdate (x => update (this));
		return this;
	}

	/// <summary>
	/// Listens on trigger+"CSUFFIX" while active.
	/// </summary>
	internal void SetCheck (Action<Mission2> checkCallback){
		SetCustomTrigger (trigger + "CSUFFIX",checkCallback);
	}

	/// <summary>
	/// Goes through the `progress` setter, so the increment gate can block it and `Verify` runs.
	/// </summary>
	public virtual void Reset(){
		progress = 0;
	}

	/// <summary>
	/// A second registration under the same name chains after the first; additions made while
	/// active take effect at the next `Activate`.
	/// </summary>
	public Mission2 SetCustomTrigger(string trigger, Action<Mission2> callback){
		if (customTriggers == null) {
			customTriggers=new Dictionary<string, Action>();
		}
		if (customTriggers.ContainsKey(trigger)) {
			Action act = customTriggers[trigger];
			customTriggers[trigger] = () => {act(); callback(this);};
		} else {
			customTriggers.Add(trigger,() => callback(this));
		}
		return this;
	}

	//for when a mission is baked into the exe
	protected Mission2 SetCustomTriggerBase(string trigger, Action<Mission2> callback){
		// Same chaining as `SetCustomTrigger`, but for the base layer.
		if (baseCustomTriggers == null) {
			baseCustomTriggers=new Dictionary<string, Action>();
		}
		if (baseCustomTriggers.ContainsKey(trigger)) {
			Action act = baseCustomTriggers[trigger];
			baseCustomTriggers[trigger] = () => {act(); callback(this);};
		} else {
			baseCustomTriggers.Add(trigger,() => callback(this));
		}
		return this;
	}

	//verification for regular missions (progress==progress+1,etc)
	protected virtual bool goalReached(Mission2 mission) {
		// Progress is clamped to `goal`, so reaching it exactly is enough.
		return mission.progress >= mission.goal;
	}
	
	public void SetSlot(int slot){
		data.slotIndex=slot;
	}

	/// <summary>
	/// Sets the starting state through the setter. The first call snapshots `data` into
	/// `originalData`, and later calls restore from it; only progress, state, id and slot index are
	/// copied.
	/// </summary>
	internal void Initialize (){
		if (level == -123456789) {
			state=Mission2State.achievement;
		} else {
			state=Mission2State.available;
		}
		initialState=state;
		if (originalData != null) {
			data.CopyFrom(originalData);
		} else {
			originalData=new Mission2Data();
			originalData.CopyFrom(data);
		}
	}

	/// <summary>
	/// The current state is put into the rebuilt data raw, and the snapshot's state is then
	/// assigned through the setter, so listeners follow the real transition.
	/// </summary>
	public void CompleteReset(){
		Mission2State currentState=data.state;
		Mission2State origMissionState=originalData.state;
		_data=new Mission2Data();
		_data.CopyFrom(originalData);
		data.state = currentState;
		state = origMissionState;
	}

	/// <summary>
	/// Uses the same raw-then-setter state swap as `CompleteReset`, but with the supplied data
	/// object.
	/// </summary>
	public void SetData(Mission2Data data){
		Mission2State currentState=_data.state;
		Mission2State origMissionState=data.state;
		_data=data;
		data.state = currentState;
		state = origMissionState;
	}

	/// <summary>
	/// "Collected" is sent before `slot` is cleared, so it still reaches the slot's caller.
	/// </summary>
	internal void GetCollected (){
		data.slotIndex=-2;
		state = Mission2State.finished;
		caller.Call("Collected");
		MissionMaster2.FinishMission (this);
		MissionMaster2.caller.Call("missionComplete");
		slot = null;
	}

	/// <summary>
	/// Same state change as `GetCollected`, but with no notifications; the mission is handed to
	/// `DeactivateMission` instead.
	/// </summary>
	internal void FakeCollected (){
		data.slotIndex=-2;
		state = Mission2State.finished;
		MissionMaster2.DeactivateMission (this);
		slot = null;
	}

	public object GetCustomData(object key) {
		return customData [key];
	}

	public void CallPause(){
		if (onPauseGameplay == null) {
			return;
		}
		onPauseGameplay ();
	}
	
	public void CallResume(){
		if (onResumeGameplay == null) {
			return;
		}
		onResumeGameplay ();
	}

	public void CallEndGameplay(){
		if (onEndGameplay == null) {
			return;
		}
		onEndGameplay ();
	}

	/// <summary>
	/// A paused mission is resumed first, so the start hook sees its listeners restored.
	/// </summary>
	public void CallBeginGameplay(){
		if (isPaused) {
			CallResume();
		}
		if (onStartGameplay == null) {
			return;
		}
		onStartGameplay ();
	}

	/// <summary>
	/// After pairing, `caller` returns the slot's caller.
	/// </summary>
	public void PairWithSlot (MissionSlot2 slot)
	{
		this.slot = slot;
		slot.mission=this;
	}

	/// <summary>
	/// Uses `Dictionary.Add`, so registering the same name twice, or a name already set by
	/// `SetCustomTrigger`, throws.
	/// </summary>
	public Mission2 AddProgressTrigger(string p){
		if (customTriggersFloat == null) {
			customTriggersFloat=new Dictionary<string, Action<float>>();
		}
		if (customTriggers == null) {
			customTriggers=new Dictionary<string, Action>();
		}
		customTriggersFloat.Add(p + "ISUFFIX",OnIncrement);
		customTriggers.Add(p,OnIncrementOne);
		return this;
	}

	/// <summary>
	/// Failing is heard only while active; by default the flag is cleared again at each gameplay
	/// start.
	/// </summary>
	public Mission2 SetFailTrigger(string trigger, bool unfailOnStartGameplay = true){
		SetCustomTrigger (trigger, FailMission);
		if (unfailOnStartGameplay) {
			OnStartGameplay(UnfailMission);
		}
		return this;
	}

	public Mission2 SetUnfailTrigger(string trigger){
		SetCustomTrigger (trigger, UnfailMission);
		return this;
	}

	/// <summary>
	/// With a custom activate trigger, reactivation is left to that trigger.
	/// </summary>
	protected void UnfailMission(Mission2 obj){
		failed = false;
		//will get activated/deactivated automatically if manager has control of mission otherwise:
		if(!hasCustomActivate){
			Activate();
		}
		caller.Call("UpdateProgress");
	}

	/// <summary>
	/// The UI is told before deactivation, while the slot still shows the mission as active.
	/// </summary>
	protected void FailMission(Mission2 obj){
		failed=true;
		caller.Call("UpdateProgress");
		Deactivate ();
		//will get deactivated automatically if manager has control of mission
	}

	/// <summary>
	/// Base-layer per-frame check that activates or deactivates the mission to match the predicate.
	/// </summary>
	internal Mission2 SetActivateDeactivateUpdate(Func<Mission2, bool> action){
		if (baseActions == null) {
			baseActions=new List<Action>();
		}
		baseActions.Add (()=>CheckIfActiveUpdate (action));
		return this;
	}

	private void CheckIfActiveUpdate(Func<Mission2,bool> action){
		if (action (this) != active) {
			if (active) {
				Deactivate ();
			} else {
				Activate ();
			}
		}
	}
}
