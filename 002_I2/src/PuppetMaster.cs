/*
 * Runs pooled PuppetAction tasks from Unity's Update, FixedUpdate and LateUpdate, with one list
 * per phase, each sorted by ascending order. AddTask files a task into its phase's list. While
 * that same phase is running, the task goes to addedTasks instead, and these are merged in after
 * the pass. Static helpers send waits, updates and tweens to shared Puppet objects, created on
 * demand per GameState or name under the PuppetMaster instance. CycleGameplay cancels gameplay
 * work and destroys puppets not marked to persist.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class PuppetMaster : MonoBehaviour {

	/// <summary>
	/// Set in Awake. GetStaticPuppet and AddTask go through it, so a PuppetMaster must have woken
	/// first.
	/// </summary>
	internal static PuppetMaster instance;

	private List<PuppetAction> tasks = new List<PuppetAction>();
	private List<PuppetAction> tasksFix = new List<PuppetAction>();
	private List<PuppetAction> tasksLate = new List<PuppetAction>();
	/// <summary>
	/// Holds tasks added for the phase that is running until its pass ends, so the list being
	/// walked is not shifted.
	/// </summary>
	private List<PuppetAction> addedTasks = new List<PuppetAction>();
	private List<PuppetAction> addedAddedTasks = new List<PuppetAction>();
	private UpdatePhase updatePhase = UpdatePhase.None;

	public static int index = 0;

	private static Dictionary<GameState, Puppet> staticPuppets = new Dictionary<GameState, Puppet>();
	private static Dictionary<string, Puppet> staticPuppetsString = new Dictionary<string, Puppet>();
	/// <summary>
	/// Holds the static puppets whose GameObjects CycleGameplay destroys; a puppet leaves this list
	/// once it is set to persist.
	/// </summary>
	private static List<Puppet> deleteThese = new List<Puppet>();
	public static Caller caller { get { return _caller; } }
	public static Caller gameCaller { get { return _gameCaller; } }
	private static Caller _caller = new Caller();
	private static Caller _gameCaller = new Caller();
	private static GameState _gameState = GameState.Play;

	public static void CancelWaitToDo(string tag, GameState activeState = GameState.Play) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.CancelWaitToDo(tag);
	}

	public static void WaitToDo(Action action, int time, string tag = null, GameState activeState = GameState.Play, int priority = 0, UpdatePhase phase = UpdatePhase.Update) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.WaitToDo(action, time, tag, phase, priority);
	}

	public static void SetUpdate(Action action, string tag, GameState activeState = GameState.Play, int priority = 0, UpdatePhase phase = UpdatePhase.Update) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.SetUpdate(action, tag, phase, priority);
	}

	public static Tweener Tween(string tag, Tweener tween, GameState activeState = GameState.Play) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.Tween(tag, tween);
		return tween;
	}

	public static void TweenGroup(string tag, GameState activeState = GameState.Play, params Tweener[] tweens) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.Tween(tag, tweens);
	}

	public static void CancelTween(string tag, GameState activeState = GameState.Play) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.CancelTween(tag);
	}

	public static void PauseTween(string tag, GameState activeState = GameState.Play) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.PauseTween(tag);
	}

	public static void UnPauseTween(string tag, GameState activeState = GameState.Play) {
		var pupMaster = GetStaticPuppet(activeState);
		pupMaster.UnPauseTween(tag);
	}

	public static Puppet GetStaticPuppet(GameState activeState = GameState.Play) {
		Puppet pupMaster;
		// The == null check also catches a puppet whose GameObject Unity has destroyed, such as
		// one removed by CycleGameplay, so a new one is made in its place.
		if (!staticPuppets.TryGetValue(activeState, out pupMaster) || pupMaster == null) {
			var obj = new GameObject(activeState + " static puppet");
			staticPuppets[activeState] = pupMaster = obj.AddComponent<Puppet>();
			obj.transform.parent = instance.transform;
			pupMaster.activeState = activeState;
			pupMaster.CheckIfActive();
		}
		return pupMaster;
	}

	public static void SetPersistCycles(GameState activeState, bool persistCycles) {
		Puppet pupMaster = null;
		if (staticPuppets.TryGetValue(activeState, out pupMaster) && pupMaster != null) {
			if(!persistCycles) {
				if(!deleteThese.Contains(pupMaster)) {
					deleteThese.Add(pupMaster);
				}
			} else {
				if(deleteThese.Contains(pupMaster)) {
					deleteThese.Remove(pupMaster);
				}
			}
		}
	}

	public static Puppet GetStaticPuppet(string name) {
		Puppet pupMaster = null;
		// The Dictionary indexer throws KeyNotFoundException for a name never passed to
		// SetStaticPuppet.
		pupMaster = staticPuppetsString[name];
		return pupMaster;
	}

	public static Puppet SetStaticPuppet(string name, bool persistCycles, params GameState[] states) {
		Puppet pupMaster = null;
		if (!staticPuppetsString.TryGetValue(name, out pupMaster) || pupMaster == null) {
			// A new named puppet needs at least one state. It gets GameState.Multi and the listed
			// states.
			if(states.Length == 0) {
				Debug.LogError("No state set");
				return null;
			}
			var obj = new GameObject(name + " static puppet");
			staticPuppetsString[name] = pupMaster = obj.AddComponent<Puppet>();
			obj.transform.parent = instance.transform;
			if(states.Length > 0) {
				pupMaster.activeState = GameState.Multi;
				pupMaster.activeStates = states;
			} else {
				pupMaster.activeState = states[0];
			}
			pupMaster.CheckIfActive();
		}
		// This also runs for an existing puppet, so each call can change whether it survives
		// CycleGameplay.
		if(!persistCycles) {
			if(!deleteThese.Contains(pupMaster)) {
				deleteThese.Add(pupMaster);
			}
		} else {
			if(deleteThese.Contains(pupMaster)) {
				deleteThese.Remove(pupMaster);
			}
		}
		return pupMaster;
	}

	public static GameState gameState {
		get { return _gameState; }
		set {
			if(_gameState != value) {
				_gameState = value;
				caller.Call("changeGameState");
			}
		}
	}

	void Awake() {
		instance = this;
		// Static puppets are children of this object, so they outlive scene loads with it.
		DontDestroyOnLoad(gameObject);
	}
	
	void Update () {
		updatePhase = UpdatePhase.Update;
		updateComplete(tasks);
	}

	void FixedUpdate() {
		updatePhase = UpdatePhase.Fixed;
		updateComplete(tasksFix);
	}

	void LateUpdate() {
		updatePhase = UpdatePhase.Late;
		updateComplete(tasksLate);
	}

	void updateComplete(List<PuppetAction> updates) {
		update(updates);
		AddTasks(addedTasks);
		updatePhase = UpdatePhase.None;
	}

	void update(List<PuppetAction> updates) {
		var count = updates.Count;
		// Walking from the end lets RemoveAt drop tasks without skipping any. Because the list is
		// ascending, tasks with a higher order run first.
		while (count-- > 0) {
			var update = updates[count];
			update.Exec();
			// A task that stopped executing leaves the list. Only destroyed tasks go to Destroy2;
			// paused or suspended ones are added again by their setters.
			if (!update.canExec) {
				if (update.destroyed) {
					update.Destroy2();
				}
				updates.RemoveAt(count);
				update.inList = false;
			}
		}
	}

	internal void AddTask(PuppetAction task) {
		List<PuppetAction> tasks = null;
		if (task.canExec) return;
		// A task of the running phase is buffered, because inserting into the list under iteration
		// would shift the indices the loop relies on.
		if(task.phase != updatePhase) {
			switch(task.phase) {
				case UpdatePhase.Update:
					tasks = this.tasks;
					break;

				case UpdatePhase.Fixed:
					tasks = this.tasksFix;
					break;

				case UpdatePhase.Late:
					tasks = this.tasksLate;
					break;
			} 
		} else {
			tasks = addedTasks;
		}

		task.inList = true;
		var at = GetTaskIndex(tasks, task, -1);
		tasks.Insert(at, task);
	}

	int GetTaskIndex(List<PuppetAction> tasks, PuppetAction task, int startingInt = -1) {
		var order = task.order;
		var total = tasks.Count;
		// Searches in strides that shrink tenfold down to 1. With 250 tasks the strides are 25, 2
		// and 1, and each pass resumes where the coarser one stopped.
		var tried = Mathf.Max(10, total);
		var at = startingInt;
		while (tried > 1) {
			tried /= 10;
			if(tried < 1) tried = 1;
			while (at < total - tried) {
				at += tried;
				// A probe with equal order returns at once, so the new task goes ahead of it. A
				// larger order steps back one stride and refines.
				if(tasks[at].order >= order) {
					if(tasks[at].order == order) {
						return at;
					}
					at -= tried;
					break;
				}
			}
		}
		// This is the slot after the last smaller order probed, and an empty list gives 0. Orders
		// 0,0,5,5 with a new order 3 give index 2.
		at++;
		if (at > total) at = total;
		return at;
	}

	void AddTasks(List<PuppetAction> tasksO) {
		List<PuppetAction> tasks = null;
		switch(updatePhase) {
			case UpdatePhase.Update:
				tasks = this.tasks;
				break;
			
			case UpdatePhase.Fixed:
				tasks = this.tasksFix;
				break;

			case UpdatePhase.Late:
				tasks = this.tasksLate;
				break;
		}
		var count = -1;
		var lastAt = -1;
		var total = tasksO.Count;
		while (++count < total) {
			var task = tasksO[count];
			// Tasks paused, suspended or destroyed before the merge are left out, and their setters
			// add them again.
			if (!task.canExec) { task.inList = false; continue; }

			// addedTasks is already ascending, so each search resumes from the previous insertion
			// point.
			lastAt = GetTaskIndex(tasks, task, lastAt);
			tasks.Insert(lastAt, task);
		}
		tasksO.Clear();
	}

	public static void Clear(GameState state) {
		var puppet = GetStaticPuppet(state);
		puppet.CancelEverything();
	}

	/// <summary>
	/// Clear goes through GetStaticPuppet, so the Play and PlayAlternative puppets are created
	/// first if absent.
	/// </summary>
	public static void CycleGameplay() {
		Clear(GameState.Play);
		Clear(GameState.PlayAlternative);
		var count = deleteThese.Count;
		while (count-- > 0) {
			// Once Unity destroys these objects, their dictionary entries compare equal to null
			// and are replaced on the next lookup.
			Destroy(deleteThese[count].gameObject);
		}
		deleteThese.Clear();
			if(gameCaller != null) {
				gameCaller.Call("endGameplay");
				gameCaller.Destroy();
			}
		caller.Call("endGameplay");
	}
}
