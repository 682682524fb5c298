// Replaces 2D Toolkit (tk2d): sprites, sliced and clipped sprites, text meshes, animators, camera and sprite collections as plain holders of what is set on them (no mesh is built or drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

// the sprites of a collection; with no atlas here, a collection knows each name a sprite was set to
public class tk2dSpriteCollectionData : UnityEngine.Object
{
	internal static readonly tk2dSpriteCollectionData standIn = new tk2dSpriteCollectionData();
	internal readonly List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition> { new tk2dSpriteDefinition { name = "" } };
	public int GetSpriteIdByName(string name)
	{
		return spriteDefinitions.FindIndex(d => d.name == name);
	}
	internal int Learn(string name)
	{
		int id = GetSpriteIdByName(name);
		if (id >= 0) return id;
		spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
		return spriteDefinitions.Count - 1;
	}
	public void UnloadTextures() { }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	tk2dSpriteCollectionData collection;
	int spriteId;
	public tk2dSpriteCollectionData Collection { get { return collection ?? tk2dSpriteCollectionData.standIn; } }
	public tk2dSpriteDefinition CurrentSprite { get { return Collection.spriteDefinitions[spriteId]; } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }
	public void SetSprite(string spriteName) { spriteId = Collection.Learn(spriteName); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		SetSprite(spriteName);
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipTopRight = new Vector2(1, 1);
	Vector2 clipBottomLeft;
	public Rect ClipRect
	{
		get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
		set
		{
			clipBottomLeft = new Vector2(value.x, value.y);
			clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}

public class tk2dSpriteAnimationClip
{
	public string name;
	public int[] frames = new int[0];
}

// the older animated sprite: it shows one frame of its clip
public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimationClip CurrentClip = new tk2dSpriteAnimationClip();
	internal int frame;
	public void SetFrame(int currFrame) { frame = currFrame; }
}

// with no clip data a played clip ends on the animator's next Update, which then calls AnimationCompleted
public class tk2dSpriteAnimator : MonoBehaviour
{
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
	internal tk2dSpriteAnimationClip playing;
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }
	public void Play(string name) { playing = new tk2dSpriteAnimationClip { name = name }; }
	public void Stop() { playing = null; }
	void Update()
	{
		tk2dSpriteAnimationClip clip = playing;
		if (clip == null) return;
		playing = null;
		if (AnimationCompleted != null) AnimationCompleted(this, clip);
	}
}

public class tk2dFontData : UnityEngine.Object { }

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor;
	public tk2dFontData font = new tk2dFontData();
	public int wordWrapWidth, wordWrapHeight;
	public Mesh mesh;
	public MeshFilter meshFilter;
	public void Commit() { }
}

public class tk2dCamera : MonoBehaviour
{
	float zoom = 1;
	public float minZoom;
	// never below minZoom
	public float ZoomFactor { get { return Mathf.Max(zoom, minZoom); } set { zoom = value; } }
}

public static class tk2dSystem
{
	public static string CurrentPlatform = "";
}

namespace tk2dRuntime.TileMap
{
	// the scripts import this namespace and use nothing in it
	class Placeholder { }
}
