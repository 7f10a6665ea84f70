/*
 * Colours the vertices of a UI graphic's mesh with a two-colour gradient whenever Unity UI
 * rebuilds it. Each effect reads the mesh once to find its extent along one axis, then rewrites
 * every vertex colour by that vertex's position within the extent. Gradient works vertically only,
 * while Gradient2 picks an axis and can shift the blend with an offset.
 */
using Mimenia.SDK.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;

    /// <summary>
    /// Finds the lowest and highest y over the triangle stream, then blends each vertex from
    /// bottomColor at the bottom to topColor at the top. For example, with bottom 0 and top 100, a
    /// vertex at y 25 gets t 0.25.
    /// </summary>
    public override void ModifyMesh(VertexHelper helper)
    {
        if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }

        List<UIVertex> vertices = new List<UIVertex>();
        helper.GetUIVertexStream(vertices);

        float bottomY = vertices[0].position.y;
        float topY = vertices[0].position.y;

        for (int i = 1; i < vertices.Count; i++)
        {
            float y = vertices[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        // A flat element gives height 0 and takes bottomColor.
        float uiElementHeight = topY - bottomY;
		UIVertex vertex = new UIVertex();
		// Bounds come from the triangle stream, but colours are written per vertex by index up to
		// currentVertCount, so each shared vertex is coloured once.
		for (int i=0;i<helper.currentVertCount;i++){
		    helper.PopulateUIVertex(ref vertex, i);
		    vertex.color = Color32.Lerp(bottomColor, topColor, uiElementHeight > 0 ? (vertex.position.y - bottomY) / uiElementHeight : 0);
		    helper.SetUIVertex(vertex, i);	
		}
    }
}


[AddComponentMenu("UI/Effects/Gradient2")]
public class Gradient2 : BaseMeshEffect
{
	[SerializeField]
	private Color32 StartColor = Color.white;

	[SerializeField]
	private Color32 EndColor = Color.black;
	[SerializeField]
	public Type GradientType;
	[SerializeField]
	[Range(-1.5f, 1.5f)]
	public float Offset = 0;
    /// <summary>
    /// Makes the same bounds-then-blend pass as Gradient along the chosen axis, with EndColor at
    /// the minimum and StartColor at the maximum.
    /// </summary>
    public override void ModifyMesh(VertexHelper helper)
    {
      	if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }
        List<UIVertex> vertexList = new List<UIVertex>();
        helper.GetUIVertexStream(vertexList);
        int vCount = vertexList.Count;
        switch (GradientType)
        {
            case Type.Vertical:
				float y1 = vertexList[0].position.y;
				float y2 = vertexList[0].position.y;
				float y = 0;
				for (int i = vCount - 1; i >= 1; --i)
				{
				    y = vertexList[i].position.y;
				    if (y > y2)
				    {
				      y2 = y;
				    }
				    else if (y < y1)
				    {
				      y1 = y;
				    }
				}
				// Reciprocal of the span, so a span of 200 gives 0.005 per unit; a zero span gives
				// 0.
				float invHeight = y2 > y1 ? 1f / (y2 - y1) : 0f;
				UIVertex vertex = new UIVertex();
				for (int i=0;i<helper.currentVertCount;i++){
				    helper.PopulateUIVertex(ref vertex, i);
				    // Offset shifts the blend: with a span of 200, a vertex 100 above y1 gives
				    // 0.5, and Offset 0.2 lowers that to 0.3. Color32.Lerp clamps the result to
				    // 0..1.
				    vertex.color = Color32.Lerp(EndColor, StartColor, (vertex.position.y - y1) * invHeight - Offset);
				    helper.SetUIVertex(vertex, i);	
				}
                break;
            case Type.Horizontal:
				float x1 = vertexList[0].position.x;
				float x2 = vertexList[0].position.x;
				float x = 0;
				for (int i = vCount - 1; i >= 1; --i)
				{
				    x = vertexList[i].position.x;
				    if (x > x2)
				    {
				      x2 = x;
				    }
				    else if (x < x1)
				    {
				      x1 = x;
				    }
				}
				float invWidth = x2 > x1 ? 1f / (x2 - x1) : 0f;
				UIVertex vertexx = new UIVertex();
				for (int i=0;i<helper.currentVertCount;i++){
				    helper.PopulateUIVertex(ref vertexx, i);
				    vertexx.color = Color32.Lerp(EndColor, StartColor, (vertexx.position.x - x1) * invWidth - Offset);
				    helper.SetUIVertex(vertexx, i);	
				}
                break;
        }
    }
   public enum Type{
	   Vertical
	   ,Horizontal
   }
}
