using UnityEngine;

/// <summary>
/// Base of every named UI object: registers itself with UI under its GameObject name when it wakes,
/// so UI.Get finds it, and leaves the registry when destroyed.
/// </summary>
public class UIItem : MonoBehaviour
{
	void Awake()
	{
		Awake2();
	}

	protected virtual void Awake2()
	{
		UI.AddItem(this);
	}

	protected virtual void OnDestroy()
	{
		// Only if the name still points here: a newer item of the same name keeps its entry.
		if (UI.Get(name, false) == this)
		{
			UI.RemoveItem(this);
		}
	}
}
