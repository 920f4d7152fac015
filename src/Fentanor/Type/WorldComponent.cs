/*
 * Serializable settings for movement over a waypoint graph, navigation zones and a navmesh. Each
 * of the three selector classes records a path name, whether it is enabled and whether to follow
 * it at start. Gps groups one selector of each kind with three graphs, plus tuning values for
 * Hermite interpolation and for angle and speed correction. Gps can also make a copy of itself.
 */
using System;
using UnityEngine;
using Fentanor.Collections;
using Fentanor.Type.Shape;

namespace Fentanor.Type
{
    [Serializable]
    public class WaypointSelector
    {
        public bool followAtStart = false;
        public string pathName = "";
        public bool enable = false;
    }

    [Serializable]
    public class NavigationZoneSelector
    {
        public bool followAtStart = false;
        public string pathName = "";
        public bool enable = false;
    }

    [Serializable]
    public class NavMeshSelector
    {
        public bool followAtStart = false;
        public string pathName = "";
        public bool enable = false;
        /// <summary>
        /// Only the navmesh selector has autoCorrect, and it is on by default.
        /// </summary>
        public bool autoCorrect = true;
    }

    [Serializable]
    public class NavigationZoneName
    {
        public string pathName = "";
    }


    [Serializable]
    public class Gps
    {
        public Graph<Vector3> waypointGraph
        {
            get{ return _waypointGraph;}
            set{ _waypointGraph = value;}
        }

        public Graph<Polygon> navmesh
        {
            get { return _navmesh; }
            set { _navmesh = value; }
        }

        public Graph<Capsule> navigationZone
        {
            get { return _navigationZone; }
            set { _navigationZone = value; }
        }

        public WaypointSelector startPath = new WaypointSelector();
        public NavigationZoneSelector startNavzone = new NavigationZoneSelector();
        public NavMeshSelector startNavmesh = new NavMeshSelector();
        public bool hermiteInterpolation = false;
        public int hermiteSample = 5;
        public float correctionLimitAngle = 1f;
        public float hermiteScale = 1f;
        public bool navZoneFluxCorrection = false;
        // Coeff * vitesse, contrôle la vitesse en fonction de l'angle de deplacement
        [Range(0.1f, 10f)]
        public float rotationCorrectionFactor = 1f;
        // Multiplieur de la vitesse, permet de controler la vitesse proprement dite.
        [Range(0.1f, 2f)]
        public float speedCorrectionFactor = 1f;

        /// <summary>
        /// The graphs start null and are set through the properties, since nothing in this class
        /// builds them.
        /// </summary>
        private Graph<Vector3> _waypointGraph = null;
        private Graph<Polygon> _navmesh = null;
        private Graph<Capsule> _navigationZone = null;


        /// <summary>
        /// Copies only the fields named in the initializer. startPath, startNavzone, startNavmesh
        /// and correctionLimitAngle keep their defaults in the copy. The graph fields get the same
        /// values as the source, so if Graph is a class, both objects refer to the same graphs.
        /// </summary>
        public Gps Clone()
        {
            return new Gps()
            {
                hermiteInterpolation = hermiteInterpolation,
                hermiteSample = hermiteSample,
                hermiteScale = hermiteScale,
                navZoneFluxCorrection = navZoneFluxCorrection,
                rotationCorrectionFactor = rotationCorrectionFactor,
                speedCorrectionFactor = speedCorrectionFactor,
                _navigationZone = _navigationZone,
                _navmesh = _navmesh,
                _waypointGraph = _waypointGraph,
            };
        }
    }
}
