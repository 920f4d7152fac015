using System;
using Fentanor.Enum;

namespace Fentanor.Type
{
    /// <summary>
    /// Occluder grid seen from above: one byte a cell, row after row, a non-zero cell blocks the
    /// view. The grid covers a square of worldSize units centred on the world origin, like the
    /// perception octree, e.g. 64 units over 128 cells gives half a unit a cell.
    /// </summary>
    public class RawMap
    {
        private byte[] _cells = null;
        private int _width = 0;
        private int _height = 0;
        private float _cellSize = 1f;
        private float _halfWorldSize = 0f;
        private LineOfSight _technic = LineOfSight.CameraDepth;

        public LineOfSight technic { get { return _technic; } }

        public RawMap(byte[] bytes, int worldSize, int textureWidth, LineOfSight technic)
        {
            _cells = bytes;
            _width = textureWidth;
            _height = bytes.Length / textureWidth;
            _cellSize = (float)worldSize / textureWidth;
            _halfWorldSize = worldSize / 2f;
            _technic = technic;
        }

        /// <summary>
        /// True when no occluder cell lies on the segment between the two points, their own cells
        /// aside; cells outside the grid block nothing.
        /// </summary>
        public bool TestLineOfSight(float x0, float z0, float x1, float z1)
        {
            int startX = Column(x0), startZ = Column(z0), endX = Column(x1), endZ = Column(z1);
            float length = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (z1 - z0) * (z1 - z0));
            int steps = (int)Math.Ceiling(2f * length / _cellSize);
            for (int i = 1; i < steps; i++)
            {
                float t = (float)i / steps;
                int x = Column(x0 + (x1 - x0) * t), z = Column(z0 + (z1 - z0) * t);
                if ((x == startX && z == startZ) || (x == endX && z == endZ))
                    continue;
                if (x >= 0 && z >= 0 && x < _width && z < _height && _cells[z * _width + x] != 0)
                    return false;
            }
            return true;
        }

        private int Column(float worldCoordinate)
        {
            return (int)Math.Floor((worldCoordinate + _halfWorldSize) / _cellSize);
        }
    }
}
