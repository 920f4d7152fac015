using UnityEngine;

namespace Fentanor.Type.Shape
{
  /// <summary>
  /// The points within radius of the segment p0 p1.
  /// </summary>
  public class Capsule
  {
    public Vector3 p0 = Vector3.zero;
    public Vector3 p1 = Vector3.zero;
    public float radius = 0f;
    public bool locked = false;

    /// <summary>
    /// Unit vector from p0 to p1.
    /// </summary>
    public Vector3 u { get { return (p1 - p0).normalized; } }

    public Vector3 center { get { return (p0 + p1) / 2f; } }

    public Capsule(Vector3 p0, Vector3 p1, float radius)
    {
      this.p0 = p0;
      this.p1 = p1;
      this.radius = radius;
    }

    public Capsule Clone()
    {
      Capsule clone = new Capsule(p0, p1, radius);
      clone.locked = locked;
      return clone;
    }
  }
}
