// Stands in for the engine (Unity): renderers, camera maths, text mesh, particles, animation and physics components that hold what the code sets and draw nothing.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		Material[] mats;
		/// <summary>
		/// The getter returns the stored materials themselves, whereas in Unity reading materials
		/// instantiates copies for this renderer, so a change here reaches every renderer that
		/// shares the material.
		/// </summary>
		public Material[] materials { get { return mats ?? (material != null ? new[] { material } : new Material[0]); } set { mats = value; material = value != null && value.Length > 0 ? value[0] : null; } }
		// the box drawn in local space (a sprite stand-in sets its size here); bounds is it in world space
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 e = Vector3.Scale(localBounds.extents, t.lossyScale);
				Quaternion q = t.rotation;
				Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
				var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(t.TransformPoint(localBounds.center), ext * 2);
			}
		}
	}
	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object { }
	public class Material : Object
	{
		[NonSerialized] public readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
	}
	public class Texture : Object { }
	public class Texture2D : Texture { public int width, height; }
	public class RenderTexture : Texture
	{
		public readonly int width, height;
		/// <summary>
		/// Depth and format are ignored and only the size is kept in this stub, whereas Unity uses
		/// them to create the buffers.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
	}
	public enum RenderTextureFormat { ARGB32 }
	public class Font : Object { }
	public enum FontStyle { Normal }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1, lineSpacing = 1;
		public Color color = Color.white;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
	}

	// orthographic maths from the transform, orthographicSize and the screen (or target texture) size
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int eventMask = -1;
		public RenderTexture targetTexture;
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * HalfWidth, (v.y * 2 - 1) * orthographicSize, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / HalfWidth * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
		/// <summary>
		/// Draws nothing in this stub, whereas Unity renders the camera's view.
		/// </summary>
		public void Render() { }
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
	}
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Animator : Behaviour
	{
		public string playing;
		/// <summary>
		/// Only records the state name in this stub, whereas Unity runs the animation state
		/// machine.
		/// </summary>
		public void Play(string stateName) { playing = stateName; }
		public void Stop() { playing = null; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		/// <summary>
		/// Always false for every 2D collider but the box one in this stub, whereas in Unity each
		/// 2D collider tests its own shape.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public override bool OverlapPoint(Vector2 point)
		{
			if (!enabled) return false;
			Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Math.Abs(p.x - offset.x) <= size.x * 0.5f && Math.Abs(p.y - offset.y) <= size.y * 0.5f;
		}
	}
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag, angularDrag = 0.05f;
		public bool sleeping;
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float time, duration = 5;
		public bool isPlaying, isPaused;
		public CollisionModule collision = new CollisionModule();
		public EmissionModule emission = new EmissionModule();
		public ForceOverLifetimeModule forceOverLifetime = new ForceOverLifetimeModule();
		public InheritVelocityModule inheritVelocity = new InheritVelocityModule();
		public void Play() { isPlaying = true; isPaused = false; }
		public void Stop() { isPlaying = isPaused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
		public void Clear() { }
		/// <summary>
		/// Only the playing and paused flags count in this stub, so it turns false right at Stop,
		/// whereas Unity stays alive while emitted particles remain.
		/// </summary>
		public bool IsAlive() { return isPlaying || isPaused; }

		[Serializable] public class CollisionModule
		{
			public MinMaxCurve bounce, dampen;
			public Transform[] planes = new Transform[6];
			public void SetPlane(int index, Transform transform) { planes[index] = transform; }
		}
		[Serializable] public class EmissionModule
		{
			public bool enabled = true;
			public MinMaxCurve rate;
			public ParticleSystemEmissionType type;
		}
		[Serializable] public class ForceOverLifetimeModule { public MinMaxCurve x; }
		[Serializable] public class InheritVelocityModule { public MinMaxCurve curve; }
		public struct MinMaxCurve
		{
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
		}
	}
	public enum ParticleSystemEmissionType { Time, Distance }
}
