using System;
using UnityEngine;

namespace Fentanor.Type
{
  /// <summary>
  /// A box (or a sphere) placed in the world: centre, size and Euler angles in degrees.
  /// </summary>
  [Serializable]
  public class Transform3D
  {
    public Vector3 position = Vector3.zero;
    public Vector3 size = Vector3.one;
    public Vector3 angles = Vector3.zero;
    public bool walkable = false;
    public bool sphere = false;
  }
}
