/*
 * A Graphic that draws nothing: its mesh is always empty and material and vertex dirty calls are
 * ignored, leaving only its rect for raycasts.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NoDrawingRayCast : Graphic
{
    public override void SetMaterialDirty()
    {
        return;
    }

    public override void SetVerticesDirty()
    {
        return;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        return;
    }
}
