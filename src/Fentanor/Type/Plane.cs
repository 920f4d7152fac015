using UnityEngine;

namespace Fentanor.Type
{
  /// <summary>
  /// Plane given by a normal and a point; Distance is signed, positive on the normal's side.
  /// </summary>
  public class Plane
  {
    private Vector3 _normal = Vector3.up;
    private float _d = 0f;

    public Vector3 normal { get { return _normal; } }

    public void SetNormalAndPoint(ref Vector3 normal, ref Vector3 point)
    {
      _normal = normal.normalized;
      _d = -Vector3.Dot(_normal, point);
    }

    public float Distance(ref Vector3 point)
    {
      return Vector3.Dot(_normal, point) + _d;
    }
  }
}
