/*
 * A string-keyed signal hub: Listen and ListenEcho store a pooled Signal holding the handler under
 * a key, Call runs the Action handlers for that key and Echo queries its Func handlers. Cancelling
 * only sets a signal's act to null; the next Call or Echo that walks that key removes the entry
 * and pushes it back into Signal's pool. Lists are walked from last to first, so the most recently
 * added handler runs first and removing the current entry leaves the unvisited ones in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Caller
{
	private static Caller _instance;

	/// <summary>
	/// One list per key, created on the first Listen for that key; lists are only dropped by
	/// CancelListen(string) or Destroy.
	/// </summary>
	private Dictionary<string, List<Signal>> fakeEvents = new Dictionary<string, List<Signal>>();

	/// <summary>
	/// Created lazily on first access and shared from then on.
	/// </summary>
	public static Caller instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Caller();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Duplicates are not checked: adding the same action twice gives two signals, and Call then
	/// runs it twice.
	/// </summary>
	public Signal Listen(string toListen, Action action)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(toListen, out value))
		{
			List<Signal> list = (fakeEvents[toListen] = new List<Signal>());
			value = list;
		}
		Signal signal = Signal.New(action, toListen);
		value.Add(signal);
		return signal;
	}

	public Signal ListenEcho(string toListen, Func<bool> action)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(toListen, out value))
		{
			List<Signal> list = (fakeEvents[toListen] = new List<Signal>());
			value = list;
		}
		Signal signal = Signal.New(action, toListen);
		value.Add(signal);
		return signal;
	}

	public Signal ListenEcho<T>(string toListen, Func<T> action)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(toListen, out value))
		{
			List<Signal> list = (fakeEvents[toListen] = new List<Signal>());
			value = list;
		}
		Signal signal = Signal.New(action, toListen);
		value.Add(signal);
		return signal;
	}

	public Signal Listen<T>(string toListen, Action<T> action)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(toListen, out value))
		{
			List<Signal> list = (fakeEvents[toListen] = new List<Signal>());
			value = list;
		}
		Signal signal = Signal.New(action, toListen);
		value.Add(signal);
		return signal;
	}

	public void CancelListen<T>(string toListen, Action<T> action)
	{
		List<Signal> value;
		if (fakeEvents.TryGetValue(toListen, out value))
		{
			// Delegate equality compares target and method, so a fresh delegate made from the same
			// method group matches; only the first match is cleared, and the entry stays in the
			// list until the next Call or Echo on this key.
			Signal signal = value.Find((Signal x) => x.act == (Delegate)action);
			if (signal != null)
			{
				signal.act = null;
			}
		}
	}

	public void CancelListen(string toListen, Action action)
	{
		List<Signal> value;
		if (fakeEvents.TryGetValue(toListen, out value))
		{
			Signal signal = value.Find((Signal x) => x.act == (Delegate)action);
			if (signal != null)
			{
				signal.act = null;
			}
		}
	}

	/// <summary>
	/// Drops the whole list at once; its signals are not pushed back into the pool, unlike entries
	/// swept by Call or Echo.
	/// </summary>
	public void CancelListen(string toListen)
	{
		fakeEvents.Remove(toListen);
	}

	public void CancelListenEcho(string toListen, Func<bool> action)
	{
		List<Signal> value;
		if (fakeEvents.TryGetValue(toListen, out value))
		{
			Signal signal = value.Find((Signal x) => x.act == (Delegate)action);
			if (signal != null)
			{
				signal.act = null;
			}
		}
	}

	public void CancelListenEcho<T>(string toListen, Func<T> action)
	{
		List<Signal> value;
		if (fakeEvents.TryGetValue(toListen, out value))
		{
			Signal signal = value.Find((Signal x) => x.act == (Delegate)action);
			if (signal != null)
			{
				signal.act = null;
			}
		}
	}

	/// <summary>
	/// Every live handler under this key must be a plain Action, because a handler added through
	/// Listen&lt;T&gt; would make the cast below throw InvalidCastException.
	/// </summary>
	public void Call(string signal)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(signal, out value))
		{
			return;
		}
		// Backward walk: with handlers A, B and C added in that order, C runs first, then B, then
		// A. RemoveAt(num) only shifts entries that were already visited, and handlers added
		// during the loop land above num, so they are not called on this pass.
		int num = value.Count;
		while (num-- > 0)
		{
			Signal signal2 = value[num];
			if (signal2.act == null)
			{
				signal2.StackMe();
				value.RemoveAt(num);
			}
			else
			{
				((Action)signal2.act)();
			}
		}
	}

	public void Call<T>(string signal, T param)
	{
		List<Signal> value;
		if (!fakeEvents.TryGetValue(signal, out value))
		{
			return;
		}
		int num = value.Count;
		while (num-- > 0)
		{
			Signal signal2 = value[num];
			if (signal2.act == null)
			{
				signal2.StackMe();
				value.RemoveAt(num);
			}
			else
			{
				((Action<T>)signal2.act)(param);
			}
		}
	}

	/// <summary>
	/// Stops at the first handler that returns true, so the handlers below it are neither called
	/// nor swept of cancelled entries.
	/// </summary>
	public bool Echo(string signal)
	{
		List<Signal> value;
		if (fakeEvents.TryGetValue(signal, out value))
		{
			int num = value.Count;
			while (num-- > 0)
			{
				Signal signal2 = value[num];
				if (signal2.act == null)
				{
					signal2.StackMe();
					value.RemoveAt(num);
				}
				else if (((Func<bool>)signal2.act)())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Results come back in reverse order of registration. A null result is dropped, so for
	/// handlers returning "a", null and "b" (walked in that order) the array is {"a", "b"}. For
	/// value-type T, no result is ever null, so every result is kept.
	/// </summary>
	public T[] Echo<T>(string signal)
	{
		List<T> list = new List<T>();
		List<Signal> value;
		if (fakeEvents.TryGetValue(signal, out value))
		{
			int num = value.Count;
			while (num-- > 0)
			{
				Signal signal2 = value[num];
				if (signal2.act == null)
				{
					signal2.StackMe();
					value.RemoveAt(num);
					continue;
				}
				T val = ((Func<T>)signal2.act)();
				if (val != null)
				{
					list.Add(val);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Empties every key at once; none of the signals goes back into the pool.
	/// </summary>
	public void Destroy()
	{
		fakeEvents.Clear();
	}
}
