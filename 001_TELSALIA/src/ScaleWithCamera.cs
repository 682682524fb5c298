using UnityEngine;

public class ScaleWithCamera : MonoBehaviour
{
    Camera cam;
    // Use this for initialization
    void Start()
    {
        cam = UI.camera;
    }

    // Update is called once per frame
    void Update()
    {
        // Scale is 1 at 16:9 and shrinks on wider screens; for example, 1920x800 (2.4) gives about
        // 0.74.
        float scaleMe = (1.77777778f / ((float)cam.pixelWidth / (float)cam.pixelHeight));
        transform.localScale = new Vector3(scaleMe, scaleMe, 1);
    }
}
