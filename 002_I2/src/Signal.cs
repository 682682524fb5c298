/*
 * A listener record kept in a static pool: New pops a recycled instance when one is available and
 * overwrites both of its fields, and StackMe pushes it back.
 */
using System;
using System.Collections.Generic;

public class Signal
{
	public Delegate act;

	public string listen;

	private static Stack<Signal> cache = new Stack<Signal>();

	public static Signal New(Delegate act, string listen)
	{
		Signal signal;
		if (cache.Count > 0)
		{
			signal = cache.Pop();
		}
		else
		{
			signal = new Signal();
		}
		signal.act = act;
		signal.listen = listen;
		return signal;
	}

	public void StackMe()
	{
		cache.Push(this);
	}
}
