using UnityEngine;

/// <summary>
/// Marks a renderer that CenterMe leaves out of the bounds it centres on.
/// </summary>
public class DontCountWhenCenter : MonoBehaviour {
}
