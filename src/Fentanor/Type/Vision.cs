/*
 * Holds the tunable sight parameters and raises changed only when they are set through the Set
 * methods; writing the public fields directly fires nothing.
 */
using System;
using Enum = Fentanor.Enum;
using UnityEngine;

namespace Fentanor.Type
{
  [Serializable]
  public class Vision
  {
    public float visionSphereRadius = 2f;
    public Vector3 visionSphereOffset = Vector3.zero;
    public float visionFieldOfView = 30f;
    public Enum.UpdateMethod visionType = Enum.UpdateMethod.ON_CALL;

    public Signal.Signal<Vision> changed{ get { return _changed; } }

    private Signal.Signal<Vision> _changed = new Signal.Signal<Vision>();

    /// <summary>
    /// Stays 0 until ComputeDotOpening runs.
    /// </summary>
    private float _dotOpening = 0f;
    public float dotOpening { get{ return _dotOpening; } }

    public Vision(){}

    /// <summary>
    /// Copies radius, offset and field of view; visionType keeps its default of ON_CALL, and the
    /// copy gets its own changed signal.
    /// </summary>
    public Vision(Vision vision)
    {
      visionSphereOffset = vision.visionSphereOffset;
      visionSphereRadius = vision.visionSphereRadius;
      visionFieldOfView = vision.visionFieldOfView;
    }

    /// <summary>
    /// The opening is the dot product of the facing with the reversed facing turned by half the
    /// field of view: at 30 degrees the angle between them is 165 degrees, giving about -0.966.
    /// </summary>
    public void ComputeDotOpening(Quaternion rotation)
    {
      Vector3 forward = rotation * Vector3.forward;
      forward.Normalize();
      Vector3 dforward = Quaternion.AngleAxis(visionFieldOfView / 2f, Vector3.up) * -forward;
      dforward.Normalize();
      _dotOpening = Vector3.Dot(forward, dforward);
    }

    public void SetVisionSphereRadius(float value)
    {
      visionSphereRadius = value;
      _changed.Execute(this);
    }

    public void SetVisionSphereOffset(Vector3 value)
    {
      visionSphereOffset = value;
      _changed.Execute(this);
    }

    public void SetVisionFieldOfView(float value)
    {
      visionFieldOfView = value;
      _changed.Execute(this);
    }
  }
}
