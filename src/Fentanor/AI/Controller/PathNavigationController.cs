/*
 * Builds a square grid of waypoint objects under this component, cuts out the cells that fall
 * outside optional z limits or within obstacle agents' bounding spheres, and links each remaining
 * waypoint to its grid neighbours. GeneratePathGraph does the building: it first removes the
 * earlier children, then creates the grid, then prunes it, then adds the links. At runtime, Awake
 * builds the inherited graph and hands it to the path manager of the environment on this object's
 * layer. If that environment does not exist yet, Awake binds a handler to the manager's
 * environmentAdded event instead. The handler unbinds itself once the matching layer arrives, and
 * OnDestroy removes it if it is still bound.
 */
using Fentanor.AI.Core;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Pathfinding;
using Fentanor.Behaviour;
using Fentanor.Collections;
using Fentanor.Type.Messaging.Json;
using System.Collections.Generic;
using UnityEngine;

using Messaging    = Fentanor.Type.Messaging;
using NodeData     = Fentanor.Type.NodeData;
using WaypointData = Fentanor.Type.Messaging.Json.WaypointData;

namespace Fentanor.AI.Controller
{
    [AddComponentMenu("Fentanor/Pathfinding/PathNavigationController")]
    public class PathNavigationController : AbstractPathController
    {
        #region member
        /// <summary>
        /// Searched for AbstractAgentController descendants by GeneratePathGraph, so it must be set
        /// before that method runs.
        /// </summary>
        public GameObject    obstaclesRoot = null;

        /// <summary>
        /// Waypoints per side; the grid holds size*size cells, and integer size/2 centres it on the
        /// world origin.
        /// </summary>
        public int           size          = 10;
        public float         scale         = 1.0f;
        /// <summary>
        /// Limits on waypoint world z; a value of 0 turns that limit off rather than meaning z = 0.
        /// </summary>
        public float         topBoundary   = 0;
        public float         bottomBoundary = 0;
        public bool          cleanChildren = false;

        /// <summary>
        /// Stays null until an environment exists for this object's layer, either found in Awake or
        /// delivered by EnvironmentAddedHandler.
        /// </summary>
        private Environment  _environment  = null;

        #endregion member

        #region Member function
        public override bool GetOrientedPropery()
        {
            return false;
        }

        public void Awake()
        {
            // BuildGraph runs before the environment check so that _graph is ready on both
            // branches, either for assignment now or for the deferred handler.
            _environment = EnvironmentManager.instance.GetEnvironment(this.gameObject.layer);
            BuildGraph();
            if(_environment == null)
            {
                // No environment is registered for this layer yet, so the graph is attached later,
                // when environmentAdded reports the matching layer.
                EnvironmentManager.instance.environmentAdded.Bind(EnvironmentAddedHandler);
            }
            else
            {
                _environment.pathManager.navMesh = _graph;
            }

            if (cleanChildren)
                CleanChildren();
        }

        void EnvironmentAddedHandler(int layerId)
        {
            // The event fires for every layer, so only this object's layer is handled; unbinding
            // afterwards makes the hookup happen once.
            if (layerId == this.gameObject.layer)
            {
                _environment = EnvironmentManager.instance.GetEnvironment(this.gameObject.layer);
                _environment.pathManager.navMesh = _graph;

                EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
            }
        }

        /**
         * Remove child gameObject
         * */
        public void RemovePathGraph()
        {
            // The array includes this object's own transform, which is skipped below so that only
            // descendants are destroyed.
            Transform[] childTransforms = GetComponentsInChildren<Transform>();
            for (int i = childTransforms.Length - 1; i >= 0; --i)
            {
                if (childTransforms[i] == transform)
                {
                    continue;
                }

                DestroyImmediate(childTransforms[i].gameObject);
            }
        }

        void OnDestroy()
        {
            // The handler unbinds itself after the first match, so this unbinds only when it is
            // still registered.
            if (EnvironmentManager.instance.environmentAdded.HasCallback(EnvironmentAddedHandler))
                EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
        }
        /**
         * Generate all path node from size*size matrix
         */
        public void GeneratePathGraph()
        {
            // Removing the earlier waypoints first keeps repeated generation from stacking grids.
            RemovePathGraph();
            List<List<GameObject>> waypointGameObjectList = new List<List<GameObject>>();

            for (int i = 0; i < size; i++)
            {
                waypointGameObjectList.Add(new List<GameObject>());
                for (int j = 0; j < size; j++)
                {
                    GameObject waypoint = new GameObject();
                    waypoint.name = "Waypoint_" + i.ToString() + "_" + j.ToString();
                    waypoint.transform.parent = this.transform;
                    // Example: with size 10 and scale 1, i runs 0..9 and x runs -5..4; with size
                    // 5, x runs -2..2.
                    waypoint.transform.position = new Vector3((i - size / 2) * scale, 0, (j - size / 2) * scale);

                    // Remove waypoints which are out of boundaries 
                    if (!(topBoundary != 0 && waypoint.transform.position.z > topBoundary) && !(bottomBoundary != 0 && waypoint.transform.position.z < bottomBoundary))
                    {
                        waypointGameObjectList[i].Add(waypoint);
                        waypoint.AddComponent<WaypointController>();
                    }
                    else
                    {
                        // A null placeholder keeps every row size long, so [i][j] indexing stays
                        // aligned with grid coordinates in the steps below.
                        waypointGameObjectList[i].Add(null);
                        DestroyImmediate(waypoint);
                    }
                }
            }

            // Parse childrens of hierarchy object
            AbstractAgentController[] abstractAgentList = obstaclesRoot.GetComponentsInChildren<AbstractAgentController>();
            // Only obstacles whose x and z lie strictly inside the open square of half-width
            // size*scale/2 around the origin are considered.
            foreach(AbstractAgentController abstractAgent in abstractAgentList)
            {
                Transform obstaclesTransform = abstractAgent.gameObject.transform;
                // The grid is centred on world origin, as the waypoints are laid above.
                if (obstaclesTransform.position.x > - size * scale/2 
                    && obstaclesTransform.position.x < size * scale/2
                    && obstaclesTransform.position.z > - size * scale/2
                    && obstaclesTransform.position.z < size * scale/2 )
                {
                    // Determine the position into the grid
                    int obstaclesOnMapX = Mathf.RoundToInt(obstaclesTransform.position.x / scale) + size / 2;
                    // Example: size 10, scale 1, obstacle at z = 2.4 rounds to 2, plus 5 gives
                    // index 7, which is the waypoint at z = 2.
                    int obstaclesOnMapY = Mathf.RoundToInt(obstaclesTransform.position.z / scale) + size / 2;

                    // Remove nodes in rectangle around obstacle; the radius is counted in grid cells
                    int boundOffset   = Mathf.CeilToInt(abstractAgent.body.boundingSphereRadius / scale);

                    // Clamping to [0, size-1] keeps the scan inside the grid; if the rounded index
                    // is size and the offset is 0, lower exceeds upper and the loops do nothing.
                    int lowerBoundIdX = Mathf.Max(obstaclesOnMapX - boundOffset, 0);
                    int lowerBoundIdY = Mathf.Max(obstaclesOnMapY - boundOffset, 0);

                    int upperBoundIdX = Mathf.Min(obstaclesOnMapX + boundOffset, size - 1);
                    int upperBoundIdY = Mathf.Min(obstaclesOnMapY + boundOffset, size - 1);

                    // The square of cells is scanned, but a node is removed only if it lies within
                    // the bounding radius (see below), so the cut is roughly circular.
                    for (int i = lowerBoundIdX; i <= upperBoundIdX; ++i)
                    {
                        for (int j = lowerBoundIdY; j <= upperBoundIdY; ++j)
                        {
                            // The 3D distance is used, and waypoints sit at y = 0, so an obstacle
                            // raised above the plane removes fewer nodes.
                            if (waypointGameObjectList[i][j] != null
                                && Vector3.Distance(waypointGameObjectList[i][j].transform.position,obstaclesTransform.position) <= abstractAgent.body.boundingSphereRadius)
                            {
                                DestroyImmediate(waypointGameObjectList[i][j]);
                                waypointGameObjectList[i][j] = null;
                            }
                        }
                    }
                }        
            }

            // Create path between node
            for (int i = 0; i < size; i++)
            {
                // Each node links to its neighbours at (i-1,j), (i,j-1), (i-1,j-1) and (i+1,j-1),
                // so every adjacent pair is considered once, from one end. Null cells get no
                // links.
                for (int j = 0; j < size; j++)
                {
                    GameObject goWaypointController = waypointGameObjectList[i][j];
                    if (goWaypointController == null)
                        continue;

                    WaypointController waypointController = goWaypointController.GetComponent<WaypointController>();

                    // Creation of connexions
                    if (i > 0 && waypointGameObjectList[i - 1][j] != null)
                    {
                        Waypoint waypoint = new Waypoint();
                        waypoint.waypointController = waypointGameObjectList[i - 1][j].GetComponent<WaypointController>();
                        waypoint.weight = 1;
                        // Straight and diagonal links both get weight 1.
                        waypointController.AddConnexion(waypoint, false);
                    }
                    if (j > 0 && waypointGameObjectList[i][j - 1] != null)
                    {
                        Waypoint waypoint = new Waypoint();
                        waypoint.waypointController = waypointGameObjectList[i][j - 1].GetComponent<WaypointController>();
                        waypoint.weight = 1;
                        waypointController.AddConnexion(waypoint, false);
                    }

                    // init diagonale connexion
                    if (i > 0 && j > 0 && waypointGameObjectList[i - 1][j - 1] != null)
                    {
                        Waypoint waypoint = new Waypoint();
                        waypoint.waypointController = waypointGameObjectList[i - 1][j - 1].GetComponent<WaypointController>();
                        waypoint.weight = 1;
                        waypointController.AddConnexion(waypoint, false);
                    }
                    // Diagonale other way
                    if (i <= size - 2 && j > 0 && waypointGameObjectList[i + 1][j - 1] != null)  
                    {
                        // The earlier guard i <= size - 2 keeps i + 1 inside the grid for this
                        // diagonal.
                        Waypoint waypoint = new Waypoint();
                        waypoint.waypointController = waypointGameObjectList[i + 1][j - 1].GetComponent<WaypointController>();
                        waypoint.weight = 1;
                        waypointController.AddConnexion(waypoint, false);
                    }
                }
            }
       }

        #endregion Member function

    }
}
