/*
 * Two components make a transform bob with a sine wave. The phase advances by `frequency` on every
 * Update, so the speed depends on the frame rate. MoveLeftNRight drives local x, clamped to
 * -150..100. MoveUpNDown drives local y, keeping only the positive half of the wave. If an
 * exception occurs, either component disables itself.
 */
using UnityEngine;


public class MoveLeftNRight : MonoBehaviour
{
    public float amplitude = 16.0f;
    public float frequency = 0.18f;
    public float phase = 0.5f;
    float floatDiff;

    void Update()
    {
        try
        {
            // With the defaults, x swings within ±16, so the clamp only acts for amplitudes above
            // 100.
            floatDiff = Mathf.Sin(phase) * amplitude;
            phase += frequency;
            Vector3 pos = transform.localPosition;
            pos.x = Mathf.Clamp(floatDiff, -150, 100);
            transform.localPosition = pos;
        }
        catch (System.Exception e)
        {
            // Disabling stops any further Update calls on this component.
            enabled = false;
        }

    }
}

public class MoveUpNDown : MonoBehaviour
{
    public float amplitude = 16.0f;
    public float frequency = 0.18f;
    public float phase = 1f;
    float floatDiff;

    void Update()
    {
        try
        {
            floatDiff = Mathf.Sin(phase) * amplitude;
            phase += frequency;
            Vector3 pos = transform.localPosition;
            // Max with 0 holds the object at rest through the negative half of each cycle, so the
            // motion becomes a series of hops.
            pos.y = Mathf.Max(0, floatDiff);
            transform.localPosition = pos;
        }
        catch (System.Exception e)
        {
            enabled = false;
        }

    }
}
