// The scene parts the framework, save and settings tests build: the UIRoot with its pages, buttons
// as a prefab holds them (fields set before they wake), and a finger on the screen.
using UnityEngine;

public static class FrameworkScene
{
	/// <summary>
	/// Registers the UIRoot (with the pages named) and the pointer, wakes the UI as the first scene
	/// does, and runs until the title screen is up.
	/// </summary>
	public static void Start(params string[] pages)
	{
		Program.BuildUIRoot(pages);
		Resources.Register("pointer", new GameObject("pointer"));
		UI.Initialize();
		Engine.Run(2);
	}

	/// <summary>
	/// A component T on a new object under parent, its fields set by fill before it wakes.
	/// </summary>
	public static T Add<T>(string name, Transform parent, System.Action<T> fill) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.layer = 5;
		go.transform.parent = parent;
		var c = go.AddComponent<T>();
		fill(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// A button at the screen's centre on the page, calling the FPI method named.
	/// </summary>
	public static UIButton Button(string page, string name, string function)
	{
		return Add<UIButton>(name, UI.Get(page).transform, b => { b.gameObject.AddComponent<BoxCollider2D>(); b.function = function; });
	}

	/// <summary>
	/// A finger put down at the screen's centre, then lifted; seconds of frames run after each.
	/// </summary>
	public static void Tap(float seconds = 0.1f)
	{
		Input.SetTouches(new Touch(TouchPhase.Began, new Vector2(Screen.width / 2, Screen.height / 2), 0));
		Engine.Run(seconds);
		Input.SetTouches(new Touch(TouchPhase.Ended, new Vector2(Screen.width / 2, Screen.height / 2), 0));
		Engine.Run(seconds);
	}
}
