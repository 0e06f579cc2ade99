// Stand-in for the RageSpline asset (a spline drawn as a mesh): it keeps the control points in world space; there is no mesh to rebuild.
using System.Collections.Generic;
using UnityEngine;

public class RageSpline : MonoBehaviour
{
    private struct SplinePoint
    {
        public Vector3 position;
        public Vector3 outControl;
    }

    private readonly List<SplinePoint> points = new List<SplinePoint>();
    private int refreshedPointCount;

    public void ClearPoints()
    {
        points.Clear();
    }

    /// <summary>Inserts a point at the index (indexes past the end append).</summary>
    public void AddPointWorldSpace(int index, Vector3 position, Vector3 outCtrl)
    {
        var point = new SplinePoint { position = position, outControl = outCtrl };
        if (index < 0 || index >= points.Count)
        {
            points.Add(point);
        }
        else
        {
            points.Insert(index, point);
        }
    }

    public void SetPointWorldSpace(int index, Vector3 position, Vector3 outCtrl)
    {
        points[index] = new SplinePoint { position = position, outControl = outCtrl };
    }

    /// <summary>Nothing is drawn on this host; the rebuilt shape is the current point list.</summary>
    public void RefreshMesh()
    {
        refreshedPointCount = points.Count;
    }
}
