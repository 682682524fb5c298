/*
 * Switches its own GameObject off in Start, once it first runs.
 */
using UnityEngine;

public class DeactivateOnStart : MonoBehaviour
{
    private void Start() {
        gameObject.SetActive(false);
    }
}
