/*
 * Draws the door's cake dots as Vectrosity point lines, one VectorLine per grid section, taken
 * from a static stack shared by every instance. Awake puts the shared canvas in world space and
 * fills the stack with 60 lines. StartDoor sizes the grid from the parts array and must run before
 * StartSection, makeDot, removeDot and refresh, which index into that grid. RemoveSection empties
 * a line and returns it to the stack, and RemoveAllSections does this for every filled cell, then
 * clears CakePartManager.currentManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Vectrosity;
using DG.Tweening;
using System;


public class DoorGraphics : MonoBehaviour
{
	public Texture fullGraph;

	VectorLine[,] sections;

	public Material doorMaterial;

    /// <summary>
    /// Shared by all instances; OnDestroy swaps in a new empty stack, so later doors start with no
    /// pooled lines.
    /// </summary>
    static Stack<VectorLine> pool = new Stack<VectorLine>();

    List<Color32>[,] myColors;

    private void Awake()
    {
        VectorLine.canvas.renderMode = RenderMode.WorldSpace;
        VectorLine.canvas.gameObject.layer = 13;
        VectorLine.canvas.sortingOrder = 0;
        SetParent(transform);
        var c = 60;
        while (c-- > 0)
        {

            var line = new VectorLine("Dots", new List<Vector2>(), fullGraph, 71, LineType.Points);
            line.Draw();
            pool.Push(line);
        }
    }

    public void SetParent(Transform parent)
    {
        VectorLine.canvas.transform.SetParent(parent);
        VectorLine.canvas.transform.localPosition = new Vector2();
    }
	
	void Update(){
		if (doorMaterial != null)
		{
		    // Negated canvas x, so moving the canvas right by 10 lowers the offset by 10.
		    doorMaterial.SetFloat("_moveOffset", -VectorLine.canvas.transform.position.x);
		}
	}

	public void makeDot(int x, int y, Vector2 pos){
		// Points show only after refresh calls Draw.
		sections[x, y].points2.Add(pos);
	}

	public void SetColors(int x, int y, List<Color32> cols){

	}

	public void refresh(int x, int y){
		sections[x, y].Draw();
	}
	public void removeDot(int x, int y, Vector2 pos){
		// Removes only the first equal point and does nothing when none is found.
		var index = sections[x, y].points2.IndexOf(pos);
		if(index > -1){
			sections[x, y].points2.RemoveAt(index);
		}
	}

    internal void StartDoor(Transform transform, PartSection[,] allParts)
    {
        SetParent(transform);
        sections = new VectorLine[allParts.GetLength(0), allParts.GetLength(1)];
        // Needs Door.inst already set, which Door.LateUpdate does once the door comes in range.
        doorMaterial = Door.inst.cakeCam.GetComponentInChildren<Renderer>().material;
        GameMaster.caller.Call("doorSpawned");
    }

    public void StartSection(int x, int y, Vector2 position)
    {
        // The pool grows by one line whenever it is empty.
        if (pool.Count == 0)
        {
            var v = new VectorLine("Dots", new List<Vector2>(), fullGraph, 71, LineType.Points);
            v.Draw();
            pool.Push(v);
        }
        var newLine = pool.Pop();
        // A new list per section keeps points from a previous use from carrying over.
        newLine.points2 = new List<Vector2>();
        newLine.drawEnd = 60;
        sections[x, y] = newLine;
        newLine.Draw();
        newLine.rectTransform.localPosition = position;
    }

    public void RemoveSection(int x, int y)
    {
        if(pool == null) pool = new Stack<VectorLine>();
        pool.Push(sections[x, y]);

        // Emptied and redrawn so the pooled line shows nothing.
        if (sections[x, y] != null)
        {
            sections[x, y].points2 = new List<Vector2>();
            sections[x, y].Draw();
            sections[x, y] = null;
        }
    }

    void OnDestroy()
    {
        pool = new Stack<VectorLine>();
    }

    internal void RemoveAllSections()
    {
        if (sections == null) return;
        for (var x = sections.GetLength(0) - 1; x >= 0; x--)
        {
            for (var y = sections.GetLength(1) - 1; y >= 0; y--)
            {
                if(sections[x,y] != null)
                RemoveSection(x, y);
            }
        }
        // Code that needs currentManager, such as Door.CompilePercentEaten, has to run before
        // this.
        CakePartManager.currentManager = null;
    }
}
