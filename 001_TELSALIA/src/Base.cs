/*
 * Gives a game object cached access to its own components, shorthand getters and setters for each
 * position axis, an animation call that skips replaying the current clip, and a 2D vector rotation
 * helper. Each component property looks itself up with GetComponent or GetComponentInChildren on
 * first read and keeps the result in its backing field.
 */
using UnityEngine;

//class used by all object in the game
public class Base : MonoBehaviour {
    Puppet _pup;
    protected Puppet pup {
        get {
            // Unity overloads == so that a destroyed component also compares equal to null. A
            // cached component that has since been destroyed therefore triggers a fresh lookup
            // instead of being returned.
            if (_pup == null) {
                _pup = GetComponent<Puppet>();
            }
            return _pup;
        }
    }
    Transform _trans;
    protected Transform trans {
        get {
            if (_trans == null) {
                _trans = GetComponent<Transform>();
            }
            return _trans;
        }
    }
    FakeCollider _col;
    public FakeCollider col {
        get {
            if (_col == null) {
                _col = GetComponent<FakeCollider>();
            }
            return _col;
        }
    }
    Rigidbody2D _rig;
    public Rigidbody2D rig {
        get {
            if (_rig == null) {
                _rig = GetComponent<Rigidbody2D>();
            }
            return _rig;
        }
    }
    Renderer _rend;
    protected Renderer rend {
        get {
            if (_rend == null) {
                // Searches this object and its children, so the first Renderer found in that
                // hierarchy is the one that gets cached.
                _rend = GetComponentInChildren<Renderer>();
            }
            return _rend;
        }
    }
    tk2dSpriteAnimator _anim;
    protected tk2dSpriteAnimator anim {
        get {
            if (_anim == null) {
                _anim = GetComponentInChildren<tk2dSpriteAnimator>();
            }
            return _anim;
        }
    }
    tk2dSprite _spr;
    protected tk2dSprite spr {
        get {
            if (_spr == null) {
                _spr = GetComponentInChildren<tk2dSprite>();
            }
            return _spr;
        }
    }
    Transform _sprTrans;
    protected Transform sprTrans {
        get {
            if (_sprTrans == null) {
                // Caches the Transform of the first child sprite rather than this object's own, so
                // moving sprTrans shifts only the sprite's object unless the sprite sits on this
                // root.
                _sprTrans = GetComponentInChildren<tk2dSprite>().GetComponent<Transform>();
            }
            return _sprTrans;
        }
    }
    protected string currentAnim;

    public virtual bool playAnim(string animation, bool playAnyway = false) {
        // Returns false without restarting when the same clip name was the last one played through
        // this method; playAnyway set to true forces a restart. currentAnim only records calls
        // made through here.
        if (currentAnim == animation && playAnyway == false) return false;
        currentAnim = animation;
        anim.Play(animation);
        return true;
    }

    public float localX {
        get { return transform.localPosition.x; }
        // Vector3 is a struct, so the position is copied, one axis is changed and the whole vector
        // is assigned back; the other two axes keep their values.
        set { Vector3 p = transform.localPosition; p.x = value; transform.localPosition = p; }
    }

    public float x {
        get { return transform.position.x; }
        set { Vector3 p = transform.position; p.x = value; transform.position = p; }
    }

    public float localY {
        get { return transform.localPosition.y; }
        set { Vector3 p = transform.localPosition; p.y = value; transform.localPosition = p; }
    }

    public float y {
        get { return transform.position.y; }
        set { Vector3 p = transform.position; p.y = value; transform.position = p; }
    }

    public float localZ {
        get { return transform.localPosition.z; }
        set { Vector3 p = transform.localPosition; p.z = value; transform.localPosition = p; }
    }

    public float z {
        get { return transform.position.z; }
        set { Vector3 p = transform.position; p.z = value; transform.position = p; }
    }

    Chronos.Timeline _time;
    public Chronos.Timeline time {
        // Uses Unity's implicit bool conversion, so a missing or destroyed Timeline leads to
        // another lookup on the next read.
        get { if (!_time) _time = GetComponent<Chronos.Timeline>(); return _time; }
    }

    /// <summary>
    /// Gets or sets the collide identity. Used only to know how you want the collider to behave.
    /// </summary>
    /// <value>The col identity. This can be basic, cashbag, drill, bomb, crumby, player, tuto.</value>
    public string colIdentity = "basic";


    public Vector2 rotateVector(Vector2 v, float angle) {
        // ca holds the sine and sa the cosine. The lines below rotate counterclockwise by angle
        // degrees, so (1, 0) at 90 becomes roughly (0, 1), and at 180 roughly (-1, 0).
        float ca = Mathf.Sin(angle * Mathf.Deg2Rad);
        float sa = Mathf.Cos(angle * Mathf.Deg2Rad);

        float tempvx = v.x;
        float tempvy = v.y;

        v.x = sa * tempvx - ca * tempvy;
        v.y = ca * tempvx + sa * tempvy;

        return v;
    }
}
