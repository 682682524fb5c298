/*
 * Pooled per-frame tasks run by PuppetMaster: a plain task calls its action on every pass while it
 * can execute, Delay counts a timer down and then fires once, and PuppetLimitedAction fires on
 * every pass until its timer runs out. Get reuses an instance from the class's own static stack.
 * Destroy only marks a task, and PuppetMaster's loop later calls Destroy2 to push it back onto
 * that stack. Clearing both paused and suspended registers the task with PuppetMaster.instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Delay : PuppetAction  {
	private Puppet pup;

	private static Stack<Delay> cache = new Stack<Delay>();
	/// <summary>
	/// Uses orig if one is given, or else a pooled or new Delay. A fresh one starts suspended and
	/// runs only once the caller clears suspended; a passed orig keeps its suspended state and is
	/// retimed in place.
	/// </summary>
	public static Delay Get(Puppet pup, int time, Action act, string tag, int order = 0, UpdatePhase phase = 0, Delay orig = null) {

		Delay del = orig;
		if (del == null) {
			if (cache.Count > 0) {
				del = cache.Pop();
			} else {
				del = new Delay();
			}
		}
		del.tag = tag;
		del._order = order;
		del._phase = phase;
		del.destroyed = del.destroyed2 = false;
		del.action = act;
		del.time = time;
		if (orig == null) del.suspended = true;
		del.paused = del.destroyed = false;
		del.pup = pup;
		return del;
	}

	public void Destroy(bool massDestroy) {
		Destroy();
		// With pup cleared, the later Destroy2 skips pup.RemoveDelay.
		pup = null;
	}

	public override void Destroy() {
		destroyed = true;
	}

	public override void Exec() {
		if (!canExec) return;
		// The timer follows the puppet's timeScale. At scale 1 and time 2 it reads 1, then 0, then
		// -1 on the third Exec, which fires the action.
		if (pup.time != null) {
			time -= pup.time.timeScale;
		} else {
			time -= 1;
		}
		if (time >= 0) return;
		action();
		Destroy();
	}

	/// <summary>
	/// Skips the countdown, fires now and marks the Delay for pooling.
	/// </summary>
	public void ExecuteNow() {
		action();
		Destroy();
	}

	internal override void Destroy2() {
		// destroyed2 keeps the same Delay from being pushed onto the stack twice.
		if (destroyed2) return;
		destroyed2 = true;
		if (pup != null) {
			pup.RemoveDelay(this);
			pup = null;
		}
		cache.Push(this);
	}
}

public class PuppetLimitedAction : PuppetAction {
	public Puppet pup;
	private static Stack<PuppetLimitedAction> cache = new Stack<PuppetLimitedAction>();
	public static PuppetLimitedAction Get(Puppet pup, Action act, int order, string tag, UpdatePhase phase = UpdatePhase.Update) {
		PuppetLimitedAction update;
		if (cache.Count > 0) {
			update = cache.Pop();
		} else {
			update = new PuppetLimitedAction();
			update.index = PuppetMaster.index++;
		}
		update.pup = pup;
		update.tag = tag;
		update.destroyed = update.destroyed2 = false;
		update.action = act;
		update._order = order;
		update._phase = phase;
		update.suspended = true;
		update.paused = false;
		
		return update;
	}

	/// <summary>
	/// Unlike Delay, the action runs before the countdown. At timeScale 1 and time 1 it runs on two
	/// Execs before the task is destroyed.
	/// </summary>
	public override void Exec() {
		if(!canExec) return;
		action();
		if(pup.time != null) {
			time -= pup.time.timeScale;
		} else {
			time--;
		}
		if(time >= 0) return;

		Destroy();
	}
	/// <summary>
	/// This override does not call base, so the task goes back to this class's stack.
	/// </summary>
	internal override void Destroy2() {
		if (destroyed2) return;
		destroyed2 = true;
		pup.myUpdates.Remove(this);
		cache.Push(this);
	}
}

public class PuppetAction  {
	public float time;
	internal string tag;
	protected bool _paused = false;
	protected bool _suspended = false;
	protected bool _destroyed = false;
	protected int _order = 0;
	protected UpdatePhase _phase = UpdatePhase.Update;
	protected Action action;
	internal bool canExec = false;
	protected bool destroyed2 = false;
	public int index;
	public bool inList = false;
	private static Stack<PuppetAction> cache = new Stack<PuppetAction>();
	public static PuppetAction Get(Action act, int order, string tag, UpdatePhase phase = UpdatePhase.Update) {
		PuppetAction update;
		if (cache.Count > 0) {
			update = cache.Pop();
		} else {
			update = new PuppetAction();
			update.index = PuppetMaster.index++;
		}
		update.tag = tag;
		update._phase = phase;
		update.destroyed = update.destroyed2 = false;
		update.action = act;
		update._order = order;
		update.suspended = true;
		update.paused = false;
		return update;
	}

	//Whether to 'freeze' this task. Paused tasks will not execute
	public bool paused { 
		get { return _paused; }
		set {
			if (value != _paused) {
				if (!_suspended && !value && !_destroyed) {
					// AddTask returns early for tasks already marked canExec, so it has to run
					// before canExec is set.
					if(!inList) PuppetMaster.instance.AddTask(this);
					canExec = true;
				} else {
					canExec = false;
				}
				_paused = value;
			}
		}
	}
	//Whether to suspend this task. This acts just like the paused member, but is generally used internally
	public bool suspended { 
		get { return _suspended; } 
		set { 
			if(value != _suspended) {
				if (!_paused && !value && !_destroyed) {
					if(!inList) PuppetMaster.instance.AddTask(this);
					canExec = true;
				} else {
					canExec = false;
				}
				_suspended = value;
			}
		}
	}
	//if true, this task is to be deleted
	public bool destroyed {
		get { return _destroyed; }
		set { 
			if(value != _destroyed) {
				// Setting this back to false leaves canExec false; only a later change of paused
				// or suspended sets it again.
				if(value) {
					canExec = false;
				}
				_destroyed = value;
			}
		}
	}

	//priority order compared to other tasks
	public int order {
		get { return _order; }
	}
	//phase of state
	public UpdatePhase phase {
		get { return _phase; }
	}

	//what to do when this is executed. Override me!
	public virtual void Exec() {
		if(canExec)
			action();
	}
	
	public virtual void Destroy() {
		destroyed = true;
	}
	//internal - don't mess with me!
	internal virtual void Destroy2() {
		if(destroyed2) return;

		cache.Push(this);
		destroyed2 = true;
	}
}
