/*
 * Particle that bounces off a shared set of plane colliders. While enabled it is kept in a static
 * list. Each update it tests itself against every transform in
 * UnityParticleExplosion.allColliders. Each collider is treated as an infinite line through its
 * position with col.up as the outward normal. It is out once its x passes −1200.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicalParticle : BaseParticle
{
    /// <summary>
    /// Collision radius. The contact point is offset this far along the collider normal.
    /// </summary>
    public float size = 25f;
    public static List<PhysicalParticle> allParticles = new List<PhysicalParticle>();

    public override void update()
    {
        if (!enabled) { return; }
        base.update();
        int i = UnityParticleExplosion.allColliders.Count;
        // Particles with no vertical force skip collision.
        if (fY == 0f)
        {
            return;
        }
        while (i-- > 0)
        {
            Transform col = UnityParticleExplosion.allColliders[i];
            // Colliders at x ≤ −1000 are ignored.
            if (col.position.x > -1000f)
            {
                // dot < 0 means the particle's point, offset by size, is behind the plane along
                // its normal.
                Vector2 down = ((Vector2)(trans.position - col.up * size - col.position)).normalized;
                Vector2 up = new Vector2(col.up.x, col.up.y).normalized;
                float dot = Vector2.Dot(down, up);
                if (dot < 0f)
                {
                    HitCollider(up, col.position);
                }
            }
        }
    }

    protected virtual void HitCollider(Vector2 up, Vector3 col)
    {
        Vector2 speed = new Vector2(vX, vY);
        speed = Vector2.Reflect(speed, up) * 0.75f;
        // Pushes the particle out along the normal. For a flat floor with up (0,1), x keeps its
        // value because the lerp factor is 1, and y becomes col.y + size because the factor is 0.
        transform.position = new Vector3(Mathf.Lerp(col.x + up.x * size, transform.position.x, Mathf.Abs(up.y)), Mathf.Lerp(col.y + up.y * size, transform.position.y, Mathf.Abs(up.x)), transform.position.z);
        // Moving right: it bounces with 75% of the reflected speed, gets a random spin of 11–17,
        // and x is cut by 3 then by 4%. Otherwise x speed is damped by 5% and spin is halved.
        if (vX > 0f)
        {
            vR = UnityEngine.Random.Range(11f, 17f);
            vX = speed.x;
            vY = speed.y;
            vX -= 3f;
            vX *= 0.96f;

        }else {
            vX *= 0.95f;
            vR *= 0.5f;
          }
    }

    public override void Awake()
    {
        base.Awake();
        frictX = 0.99f;
    }

    public override void begin()
    {
        enabled = true;
        base.begin();
    }

    void OnEnable()
    {
        allParticles.Add(this);
    }

    void OnDisable()
    {
        allParticles.Remove(this);
    }

    public void Restart()
    {
        trans.parent = par;
    }

    public override  bool isOut
    {
        get
        {
            return trans.position.x < -1200;
        }
    }

    public void noGrav()
    {
        // Integer Range, so vX is from −10 to 59.
        vX = UnityEngine.Random.Range(-10,60);
    }


}
