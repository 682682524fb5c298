using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a UI pack prefab loaded from Resources; while it exists, UI.Get finds it by prefab name.
/// </summary>
public class UIPack : MonoBehaviour
{
	public static Dictionary<string, GameObject> instantiatedPacks = new Dictionary<string, GameObject>();

	private string prefab;

	void Awake()
	{
		prefab = name.Replace("(Clone)", "");
		instantiatedPacks[prefab] = gameObject;
	}

	void OnDestroy()
	{
		GameObject go;
		if (instantiatedPacks.TryGetValue(prefab, out go) && go == gameObject)
		{
			instantiatedPacks.Remove(prefab);
		}
	}
}
