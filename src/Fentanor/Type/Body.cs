/*
 * Describes an agent's collision shape: a sphere or a box with its sizes, offsets, derived
 * bounding radii and a cached squared sphere radius. The setters for radius, size and offset raise
 * the changed signal so listeners can react. Direct field writes,
 * ComputeBoundingSphereRadiusFromBox and Reset raise nothing. Reset returns the body to the
 * default sphere of radius 1.
 */
using Fentanor.Collections;
using Fentanor.Enum;
using Signal;
using UnityEngine;

namespace Fentanor.Type
{
    [System.Serializable]
    public class Body : IPoolItem
    {
        #region Members
        public Fentanor.Enum.Shape shape = Fentanor.Enum.Shape.SPHERE;
        public Vector3 offset = Vector3.zero;
        public float boundingSphereRadius = 1;
        public float boundingBoxRadius = 1;
        public Vector3 boxSize = Vector3.one;
        
        private Vector3 _currentOffset = Vector3.zero;
        /// <summary>
        /// Meant to equal boundingSphereRadius squared; anything that writes the radius directly
        /// has to update it too.
        /// </summary>
        internal float _sqrBoundingSphereRadius = 1;
        private Signal<Body> _changed = new Signal<Body>();
        #endregion

        #region Properties
        public Signal<Body> changed
        {
            get
            {
                return _changed;
            }
        }

        public Vector3 currentOffset
        {
            get
            {
                return _currentOffset;
            }
            set
            {
                _currentOffset = value;
            }
        }
        #endregion
        
        public Body()
        {

        }

        public Body(Body body)
        {
            boundingSphereRadius = body.boundingSphereRadius;
            boundingBoxRadius = body.boundingBoxRadius;
            _sqrBoundingSphereRadius = body._sqrBoundingSphereRadius;
            shape = body.shape;
            // Copies the shape fields and vector components, but not currentOffset or the changed
            // listeners.
            boxSize.Set(body.boxSize.x, body.boxSize.y, body.boxSize.z);
            offset.Set(body.offset.x, body.offset.y, body.offset.z);
        }

        public void SetBoundingSphereRadius(float value)
        {
            boundingSphereRadius = value;
            _sqrBoundingSphereRadius = value * value;
            _changed.Execute(this);
        }

        public void ComputeBoundingSphereRadiusFromBox()
        {
            if(shape == Fentanor.Enum.Shape.BOX)
            {
                // Half of the smallest side times 1.414: a 2, 4, 6 box gives 1.414, and the box
                // radius uses the largest side, 3 * 1.414 = 4.242. Neither line updates the
                // squared radius.
                boundingSphereRadius = Mathf.Min(boxSize.x, boxSize.y, boxSize.z) / 2.0f * (1.0f + .414f); //times a error coefficient
                boundingBoxRadius = Mathf.Max(boxSize.x, boxSize.y, boxSize.z) / 2.0f * (1.0f + .414f); //times a error coefficient
            }
            else
                boundingBoxRadius = boundingSphereRadius;
        }

        public void SetSize(Vector3 value)
        {
            boxSize.Set(value.x, value.y, value.z);
            _changed.Execute(this);
        }

        public void SetOffset(Vector3 value)
        {
            // Writes currentOffset, not the serialized offset field.
            _currentOffset.Set(value.x, value.y, value.z);
            _changed.Execute(this);
        }

        public void Reset()
        {
            shape = Fentanor.Enum.Shape.SPHERE;
            boundingSphereRadius = 1.0f;
            boundingBoxRadius = 1.0f;
            _sqrBoundingSphereRadius = 1.0f;
            boxSize.Set(1,1,1);
            offset.Set(0,0,0);
            _currentOffset.Set(0,0,0);
        }
    }
}
