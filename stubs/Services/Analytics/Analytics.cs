// Stands in for the engine's UnityEngine.Analytics: the game imports the namespace but calls nothing in it.
namespace UnityEngine.Analytics
{
	public static class Analytics { }
}
