using UnityEngine;

/// <summary>
/// Pairs a string Id with a GameObject; every field starts unset.
/// </summary>
public class UniqueIdentifier
{
	public string Id;
	public GameObject gameObject;
	
	// Static variable to store the instance
	public static UniqueIdentifier identifier;
}
