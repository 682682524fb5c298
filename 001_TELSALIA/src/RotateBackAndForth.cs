/*
 * Swings the object back and forth along a sine wave in game time and damps its particle spin.
 */
using UnityEngine;

public class RotateBackAndForth : MonoBehaviour
{
    float time = 0.5f;
    public float spd = -2f;
    public float frequency = 1f;
    public float amplitude = 1f;

    // Update is called once per frame
    void Update()
    {
        time += MainChar.instance.time.timeScale * frequency;
        // spd is recomputed every frame, so its inspector value is overwritten.
        spd = Mathf.Sin(time);
        transform.Rotate(new Vector3(0, 0, spd * amplitude * MainChar.instance.time.timeScale));
        // Damping comes before the subtraction: vR 10 becomes 9, then 8.7.
        GetComponent<PhysicalParticle>().vR *= 0.9f;
        GetComponent<PhysicalParticle>().vR -= 0.3f;
    }
}
