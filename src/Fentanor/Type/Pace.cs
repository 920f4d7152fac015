using System;

namespace Fentanor.Type
{
    /// <summary>
    /// A named speed band of a locomotion, e.g. a walk from 0.5 to 2 units per second.
    /// </summary>
    [Serializable]
    public class Pace
    {
        public uint paceId = 0;
        public string name = string.Empty;
        public float minSpeed = 0f;
        public float maxSpeed = 0f;

        public Pace(uint paceId, string name, float minSpeed, float maxSpeed)
        {
            this.paceId = paceId;
            this.name = name;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
        }

        /// <summary>
        /// Two paces are the same pace when they carry the same id.
        /// </summary>
        public bool Equal(Pace pace)
        {
            return pace != null && pace.paceId == paceId;
        }
    }
}
