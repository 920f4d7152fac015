using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Fentanor.Type.Shape
{
  /// <summary>
  /// A closed polygon read on the x/z plane. Edge i runs from point i to point i+1; its unit
  /// vector and its outward normal are kept in unitVectors[i] and normals[i]. ComputeNormals
  /// must run again after the points change.
  /// </summary>
  public class Polygon
  {
    private static int _ids = 0;

    private int _id = Interlocked.Increment(ref _ids);
    private List<Vector3> _points = null;
    private List<Vector3> _normals = new List<Vector3>();
    private List<Vector3> _unitVectors = new List<Vector3>();
    private Vector3 _center = Vector3.zero;
    private float _extends = 0f;

    public int id { get { return _id; } }
    public List<Vector3> points { get { return _points; } }
    public List<Vector3> normals { get { return _normals; } }
    public List<Vector3> unitVectors { get { return _unitVectors; } }

    /// <summary>
    /// Average of the points.
    /// </summary>
    public Vector3 center { get { return _center; } }

    /// <summary>
    /// Distance from the center to the farthest point.
    /// </summary>
    public float extends { get { return _extends; } }

    public Color color = Color.white;
    public bool locked = false;

    public Polygon(List<Vector3> points)
    {
      _points = new List<Vector3>(points);
      ComputeNormals();
    }

    public Polygon(Vector3[] points) : this(new List<Vector3>(points))
    {
    }

    /// <summary>
    /// A copy with its own points and the same id.
    /// </summary>
    public Polygon Clone()
    {
      Polygon clone = new Polygon(_points);
      clone._id = _id;
      clone.color = color;
      clone.locked = locked;
      return clone;
    }

    /// <summary>
    /// Recomputes the edge vectors, the outward normals (horizontal), the center and the extent.
    /// </summary>
    public void ComputeNormals()
    {
      int count = _points.Count;
      float area = 0f;
      _center = Vector3.zero;
      for (int i = 0; i < count; i++)
      {
        Vector3 a = _points[i], b = _points[(i + 1) % count];
        area += a.x * b.z - b.x * a.z;
        _center += a;
      }
      if (count > 0)
        _center /= count;
      // Counter-clockwise (x right, z up) polygons have their outside on the right of each edge.
      float side = area >= 0f ? 1f : -1f;
      _normals.Clear();
      _unitVectors.Clear();
      _extends = 0f;
      for (int i = 0; i < count; i++)
      {
        Vector3 edge = _points[(i + 1) % count] - _points[i];
        _unitVectors.Add(edge.normalized);
        _normals.Add(new Vector3(edge.z * side, 0f, -edge.x * side).normalized);
        _extends = Mathf.Max(_extends, Vector3.Distance(_center, _points[i]));
      }
    }

    /// <summary>
    /// True when the point lies inside the polygon seen from above (its y is ignored).
    /// </summary>
    public bool PointInside(Vector3 point)
    {
      bool inside = false;
      for (int i = 0, j = _points.Count - 1; i < _points.Count; j = i++)
      {
        Vector3 a = _points[i], b = _points[j];
        if ((a.z > point.z) != (b.z > point.z) && point.x < (b.x - a.x) * (point.z - a.z) / (b.z - a.z) + a.x)
          inside = !inside;
      }
      return inside;
    }
  }
}
