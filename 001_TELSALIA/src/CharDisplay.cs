/*
 * Gives this camera a new ARGB32 render texture sized from tr's local scale and binds it to tr's
 * material. The main display gets full size as _MainTex, any other gets one fifth as _CakeTex.
 * OnDisable destroys the texture, so each enable builds a new one.
 */
using UnityEngine;

public class CharDisplay : MonoBehaviour 
{
    RenderTexture myTexture;
    public bool isMain;
    public Transform tr;

    void OnEnable () {
        Camera cam = GameObject.Find("gameCamera").GetComponent<Camera>();
        Camera me = GetComponent<Camera>();

        Vector2 size = tr.localScale;
        if (!isMain)
        {
            // Example: a scale of 500 by 300 gives a 100 by 60 texture.
            size *= 0.2f;
        }
               
        myTexture = me.targetTexture = new RenderTexture((int)size.x, (int)size.y, 0, RenderTextureFormat.ARGB32);

        if (isMain)
        {
            tr.GetComponent<Renderer>().material.SetTexture("_MainTex", me.targetTexture);
        }
        else
        {
            tr.GetComponent<Renderer>().material.SetTexture("_CakeTex", me.targetTexture);
        }
    }

    void OnDisable()
    {
        Destroy(myTexture);
    }
}
