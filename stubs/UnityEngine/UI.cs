// Stands in for the engine's UI package (Unity UI): Text and Image hold what the code sets and draw nothing.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}
	public class Image : Behaviour { }
}
