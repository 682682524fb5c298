/*
 * Spins the object around z and takes its tint from an enclosing GAF animation.
 */
using UnityEngine;
using GAFInternal.Core;

public class Rotate : MonoBehaviour
{
    public float rotateSpeed = 2f;
    GAFTransform mygaf;
    tk2dSprite spr;

    void Start()
    {
        mygaf = GetComponentInParent<GAFTransform>();
        spr = GetComponent<tk2dSprite>();
    }

    void Update()
    {
        // Turns by rotateSpeed degrees every frame, so spin speed depends on frame rate.
        transform.Rotate(new Vector3(0, 0, rotateSpeed));

        // Without a GAFTransform parent the colour is left alone.
        if (mygaf != null)
        {
            Color mygcolor = mygaf.localColorData.Key;
            spr.color = mygcolor;
        }
    }
}
