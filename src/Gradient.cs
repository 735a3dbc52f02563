/*
 * Recolours a UI graphic's mesh with a vertical gradient from bottomColor at the lowest vertex to
 * topColor at the highest. ModifyMesh pulls the vertex stream, ModifyVertices finds the Y range
 * and lerps each colour by height, and the stream is rewritten as triangles.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

// A simple vertical gradient, colors the vertices of the graphic
[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;
    [SerializeField]
    private Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        ModifyVertices(vertexList);

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    public void ModifyVertices(List<UIVertex> vertexList)
    {
        if (!IsActive() || vertexList.Count == 0)
        {
            return;
        }

        int count = vertexList.Count;

        // Both bounds start at the first vertex; the else-if is enough since a y above topY cannot
        // also be below bottomY.
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;

        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        var uiElementHeight = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // With bottom 0 and top 100, a vertex at 25 gets a colour a quarter of the way to
            // topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }   
}
