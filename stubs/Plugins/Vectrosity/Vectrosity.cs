// Replaces Vectrosity (vector lines): a VectorLine holds its name, points, width and type; Draw draws nothing. Lines live on one shared canvas object.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Points }

	public class VectorLine
	{
		static Canvas shared;
		public string name;
		public List<Vector2> points2;
		public float lineWidth;
		public LineType lineType;
		public int drawEnd;
		Transform rect;

		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
		{
			this.name = name;
			points2 = points;
			lineWidth = width;
			this.lineType = lineType;
		}

		public static Canvas canvas { get { return SetupVectorCanvas(); } }
		public static Canvas SetupVectorCanvas()
		{
			if (!shared) shared = new GameObject("VectorCanvas").AddComponent<Canvas>();
			return shared;
		}
		// the line's own object, under the canvas
		public Transform rectTransform
		{
			get
			{
				if (!rect) { rect = new GameObject(name).transform; rect.SetParent(canvas.transform, false); }
				return rect;
			}
		}
		public void Draw() { }
	}
}
