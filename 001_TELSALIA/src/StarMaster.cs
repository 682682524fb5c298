/*
 * Sets up the Vectrosity canvas as a world-space object under this transform, then draws point
 * lines that use fullGraph as their texture. Awake creates 60 empty point lines, then MakeDots
 * draws ten random dots.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class StarMaster : MonoBehaviour {

    private Canvas can;
    public Texture fullGraph;

    protected void Awake() {
        can = VectorLine.canvas;
        Canvas canObj = VectorLine.SetupVectorCanvas().GetComponent<Canvas>();
        can.renderMode = RenderMode.WorldSpace;
        can.gameObject.layer = 0;
        can.sortingOrder = 0;
        SetParent(transform);

        int idx = 60;
        while (idx-- > 0) {
            VectorLine line = new VectorLine("Dots", new List<Vector2>(), fullGraph, 71f, LineType.Points);
            line.Draw();
        }
        MakeDots();
    }

    public void SetParent(Transform parent) {
        can.transform.SetParent(parent, true);
        // Reparenting keeps the world position, so this moves the canvas to the parent's origin.
        can.transform.localPosition = default(Vector2);
    }

    public void MakeDots() {
        VectorLine line_dots = new VectorLine("Dots", new List<Vector2>(), fullGraph, 71f, LineType.Points);
        line_dots.Draw();
        line_dots.points2 = new List<Vector2>();
        line_dots.drawEnd = 60;
        int dots = 10;
        while (dots-- > 0) {
            MakeADot(line_dots.points2);
        }
        line_dots.Draw();
    }

    private void MakeADot(List<Vector2> lst) {
        // Integer Random.Range excludes its upper bound, so each coordinate runs from -100 to 99.
        lst.Add(new Vector3(Random.Range(-100, 100), Random.Range(-100, 100)));
    }

}
