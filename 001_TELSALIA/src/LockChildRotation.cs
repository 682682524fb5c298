/*
 * Pins world rotation to its Awake value, reapplied every LateUpdate despite parent rotation.
 */
using UnityEngine;

public class LockChildRotation : MonoBehaviour
{
    private Quaternion fixedRotation;

    private void Awake() {
        fixedRotation = this.transform.rotation;
    }

    void LateUpdate() {
        transform.rotation = fixedRotation;
    }
}
