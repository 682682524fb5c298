// Stand-in helper for the services (no SDK counterpart): the stats, analytics and achievement calls the stand-ins accepted, in order, for tests to read.
using System.Collections.Generic;

public static class StandInLog
{
	// Each entry is { "Service.Call", arguments... }, e.g. { "Kongregate.Stats.Submit", "maxdistance", 120L }.
	public static readonly List<object[]> Calls = new List<object[]>();

	internal static void Add(params object[] call)
	{
		Calls.Add(call);
	}
}
