using UnityEngine;

namespace Fentanor.Type
{
  /// <summary>
  /// Geometry tests on points, segments, triangles and planes.
  /// </summary>
  public class Utils
  {
    /// <summary>
    /// True when p lies in triangle abc or on its border, whatever the winding.
    /// </summary>
    public static bool PointInsideTriangleXZ(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
    {
      float d1 = Side(a, b, p), d2 = Side(b, c, p), d3 = Side(c, a, p);
      bool negative = d1 < 0f || d2 < 0f || d3 < 0f;
      bool positive = d1 > 0f || d2 > 0f || d3 > 0f;
      return !(negative && positive);
    }

    private static float Side(Vector2 a, Vector2 b, Vector2 p)
    {
      return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
    }

    /// <summary>
    /// Distance from p to the segment ab.
    /// </summary>
    public static float DistanceSegmentPoint(Vector2 a, Vector2 b, Vector2 p)
    {
      Vector2 ab = b - a;
      float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
      return Vector2.Distance(p, a + ab * t);
    }

    /// <summary>
    /// Where the ray from origin along direction meets the plane; false when the ray is parallel
    /// to the plane or the plane lies behind the origin.
    /// </summary>
    public static bool SegmentPlaneIntersection(out Vector3 intersection, Vector3 origin, Vector3 direction, Vector3 planeNormal, Vector3 planePoint)
    {
      intersection = Vector3.zero;
      float denominator = Vector3.Dot(direction, planeNormal);
      if (Mathf.Abs(denominator) < 1e-6f)
        return false;
      float t = Vector3.Dot(planePoint - origin, planeNormal) / denominator;
      if (t < 0f)
        return false;
      intersection = origin + direction * t;
      return true;
    }

    /// <summary>
    /// Shortest distance between the segments a0a1 and b0b1 (a segment may be a point).
    /// </summary>
    public static float DistanceSegmentSegment(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
      Vector3 d1 = a1 - a0, d2 = b1 - b0, r = a0 - b0;
      float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
      float s = 0f, t = 0f;
      if (a <= 1e-12f && e <= 1e-12f)
        return r.magnitude;
      if (a <= 1e-12f)
        t = Mathf.Clamp01(f / e);
      else
      {
        float c = Vector3.Dot(d1, r);
        if (e <= 1e-12f)
          s = Mathf.Clamp01(-c / a);
        else
        {
          float b = Vector3.Dot(d1, d2), denominator = a * e - b * b;
          s = denominator > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denominator) : 0f;
          t = (b * s + f) / e;
          if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
          else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
        }
      }
      return Vector3.Distance(a0 + d1 * s, b0 + d2 * t);
    }
  }
}
