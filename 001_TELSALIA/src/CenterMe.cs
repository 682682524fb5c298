/*
 * Shifts this object's local position so the combined renderer bounds of its children sit centered
 * on its starting point, horizontally, vertically or both. Bounds come from a cached renderer list
 * that leaves out particle systems and DontCountWhenCenter objects, and the list is rebuilt
 * whenever an entry has been destroyed. Each pass briefly lifts the parent out of its hierarchy
 * and clears its rotation so the bounds are measured unrotated, then puts it back. After each
 * enable it runs at least four LateUpdates, even when autoUpdateConstant is off.
 */
using UnityEngine;

public class CenterMe : MonoBehaviour {

    [SerializeField]
    private bool centerX = true;

    [SerializeField]
    private bool centerY;

    /// <summary>
    /// This is the fraction of the way to the centered x covered per pass. Awake turns 0 into 1,
    /// and any value below 1 keeps UpdateMe recentering every frame.
    /// </summary>
    public float lerpPercent = 1f;

    public bool autoUpdate = true;

    public bool autoUpdateConstant = true;

    private Renderer[] allRenderers;

    private float originalX;
    private float originalY;
    
    private float lCenterX;
    private Vector2 lbdsY;
    /// <summary>
    /// OnEnable sets this to 3 and every UpdateMe decrements it. While it is above 0 it forces
    /// recentering on both axes.
    /// </summary>
    public int enabledTime;
    Quaternion lRot;

    void Awake()
    {
        GetRends();

        originalX = transform.localPosition.x;
        originalY = transform.localPosition.y;

        if (lerpPercent == 0f)
            lerpPercent = 1f;
    }

    public void GetRends()
    {
        var a = new System.Collections.Generic.List<Renderer>(GetComponentsInChildren<Renderer>());

        int i = a.Count;

        // Walking backwards means RemoveAt never shifts entries that are still to be checked.
        while (i-- > 0)
        {
            if (a[i].GetComponent<ParticleSystem>() || a[i].GetComponent<DontCountWhenCenter>())
            {
                a.RemoveAt(i);
            }
        }

        allRenderers = a.ToArray();
    }

    void LateUpdate()
    {
        // With autoUpdateConstant off, enabledTime goes 3, 2, 1, 0 over four updates and then
        // reaches -1. Updates then stop until the next enable.
        if (!autoUpdateConstant && enabledTime < 0) return;
        if (!autoUpdate) return;

        UpdateMe();
    }

    /// <summary>
    /// The world-x right edge of the visible renderers, never less than this object's own x.
    /// </summary>
    public float rightMost
    {
        get
        {
            float max = GetBoundsRaw().y;
            if (max < transform.position.x) max = transform.position.x;
            return max;
        }
    }

    /// <summary>
    /// Returns world-space minX, maxX, minY, maxY as x, y, z, w. With no renderers it reports a
    /// point 30 units left of the object. If every renderer is disabled or inactive, the ±10000
    /// seeds come back unchanged.
    /// </summary>
    Vector4 GetBoundsRaw()
    {
        float minX = 10000;
        float maxX = -10000;
        float minY = 10000;
        float maxY = -10000;

        if (allRenderers == null)
            GetRends();

        int i = allRenderers.Length;
        if (i == 0)
        {
            minX = maxX = transform.position.x - 30;
            maxY = minY = transform.position.y;
        }

        while (i --> 0)
        {
            var r = allRenderers[i];
            // A destroyed renderer compares equal to null, so the list is rebuilt and the scan
            // restarts from its new end.
            if (r == null)
            {
                GetRends();
                i = allRenderers.Length;
                continue;
            }
            if (r.enabled && r.gameObject.activeInHierarchy)
            {
                minX = Mathf.Min(r.bounds.min.x, minX);
                maxX = Mathf.Max(r.bounds.max.x, maxX);
                minY = Mathf.Min(r.bounds.min.y, minY);
                maxY = Mathf.Max(r.bounds.max.y, maxY);
            }
        }

        return new Vector4(minX, maxX, minY, maxY);
    }

    /// <summary>
    /// This is the same scan as GetBoundsRaw, but each edge is relative to this object's position,
    /// so an empty list yields zeros.
    /// </summary>
    Vector4 GetBounds()
    {        
        float minX = 10000;
        float maxX = -10000;
        float minY = 10000;
        float maxY = -10000;

        if (allRenderers == null)
            GetRends();

        int i = allRenderers.Length;
        if (i == 0)
        {
            minX = maxX = transform.position.x;
            maxY = minY = transform.position.y;
        }
        while (i --> 0)
        {
            var r = allRenderers[i];
            if (r == null)
            {
                GetRends();
                i = allRenderers.Length;
                continue;
            }
            if (r.enabled && r.gameObject.activeInHierarchy)
            {
                minX = Mathf.Min(allRenderers[i].bounds.min.x, minX);
                maxX = Mathf.Max(allRenderers[i].bounds.max.x, maxX);
                minY = Mathf.Min(allRenderers[i].bounds.min.y, minY);
                maxY = Mathf.Max(allRenderers[i].bounds.max.y, maxY);
            }
        }

        return new Vector4(minX - transform.position.x, maxX - transform.position.x, minY - transform.position.y, maxY - transform.position.y);
    }

    void OnEnable()
    {
        lCenterX = -100000;
        lbdsY = new Vector2(-1000000, -1000000);
        enabledTime = 3;
    }

    internal void UpdateMe()
    {
        var p = transform.parent.parent;
        var rot = transform.parent.rotation;
        var scale = transform.parent.localScale;
        // Setting a parent keeps the world pose and recomputes the local values, so the parent's
        // localScale is reassigned explicitly after it goes back under p. This step requires this
        // object to have a parent.
        transform.parent.parent = null;
        transform.parent.rotation = Quaternion.identity;

        var bds = GetBounds();

        if (centerX)
        {
            Vector2 wbds = new Vector2(bds.x, bds.y);

            // Example: relative bounds of -40 to 100 give a center of 30. The target x is then
            // originalX - 30, and the bounds end up spanning -70 to 70 around the original point.
            float extendsX = (bds.x + bds.y) * 0.5f;
            // Work is skipped when the center moved less than 0.1, unless the object was just
            // enabled, is still lerping, or the parent rotation changed since the last pass.
            if (Mathf.Abs(extendsX - lCenterX) > 0.1f || enabledTime > 0 || lerpPercent < 1 || lRot != rot)
            {
                lCenterX = extendsX;

                var pos = transform.localPosition;
                pos.x = originalX;
                pos.x -= extendsX;

                transform.localPosition = Vector3.Lerp(transform.localPosition, pos, Mathf.Clamp01(lerpPercent));
            }
        }
        if (centerY)
        {
            Vector2 wbds = new Vector2(bds.z, bds.w);
            // Vertical centering compares the whole min/max pair. It moves only once the pair
            // shifted by about 0.45 (squared distance 0.2), and it snaps without lerping.
            if ((wbds - lbdsY).sqrMagnitude > 0.2f || enabledTime > 0)
            {
                lbdsY = wbds;

                var pos = transform.localPosition;
                pos.y = originalY;

                pos.y -= (bds.z + bds.w) * 0.5f;

                transform.localPosition = pos;
            }
        }

        transform.parent.parent = p;
        transform.parent.rotation = rot;
        transform.parent.localScale = scale;

        enabledTime--;
        lRot = rot;
    }

}
