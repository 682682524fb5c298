// Runs each test body on a fresh copy of the game, the stand-ins and the tests (a new load context),
// so no static state of one test (event buses, puppets, the save) reaches another; PlayerPrefs go to
// a new folder.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Fresh
{
	static readonly string dir = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);

	class Context : AssemblyLoadContext
	{
		public Context() : base(true) { }
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(dir, name.Name + ".dll");
			return name.Name == "Game" || name.Name == "Stubs" || name.Name == "Tests" || name.Name == "Example" ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>Runs a lambda that captures nothing, inside a fresh context.</summary>
	public static void Run(Action body)
	{
		MethodInfo method = body.Method;
		var context = new Context();
		try
		{
			Assembly tests = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location);
			Type stubs = context.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("UnityEngine.Engine");
			string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			stubs.GetField("dataPath").SetValue(null, data);
			Type owner = tests.GetType(method.DeclaringType.FullName);
			MethodInfo copy = owner.GetMethod(method.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			object target = method.IsStatic ? null : owner.GetField("<>9", BindingFlags.Public | BindingFlags.Static).GetValue(null);
			try { copy.Invoke(target, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		finally { context.Unload(); }
	}
}
