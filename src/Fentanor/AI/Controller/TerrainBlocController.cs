/*
 * Lays out a terrain from tile prefabs. A TerrainBloc solver is given the width, the height, the
 * start and end cells, and every UnitBlocController tile. Up to five attempts are made to find a
 * solution. For a solution, it replaces the children with rotated tile instances, drops each leaf
 * object onto the Unity terrain's height, and chains each tile's waypoint and navigation-zone
 * graphs into two combined graphs. These combined graphs are pushed into the environment's named
 * graphs at the node nearest the first placed tile, and the navigation zones are then rebuilt.
 * Start must run before Dot, because both rely on _terrainBloc.
 */
using System.Collections.Generic;
using Fentanor.AI.Pathfinding;
using Fentanor.AI.Terrain;
using Fentanor.Type;
using Fentanor.Collections;
using Fentanor.AI.Controller;
using Fentanor.Enum;
using Fentanor.AI.Core;
using Fentanor.AI.Core.Msa;

using UnityEngine;
using UnityEngine.UI;
using System;
using Fentanor.Type.Shape;
using Fentanor.Utils;

namespace Fentanor.AI.Controller {
    [AddComponentMenu("Fentanor/Terrain/TerrainBlocController")]
    public class TerrainBlocController : MonoBehaviour
    {
        #region member
        public List<UnitBlocController> unitBlocs = new List<UnitBlocController>();

        public int width = 10;
        public int height = 10;

        public int startX = 0;
        public int startY = 0;
        /// <summary>
        /// The start direction goes in as the start atom's enter direction and the end direction as
        /// the end atom's exit direction in Start.
        /// </summary>
        public Direction startDirection = Direction.NONE;
        public Direction endDirection = Direction.NONE;

        public int endX = 0;
        public int endY = 0;

        public bool displayDebug = false;

        public float scale = 1.0f;

        public WaypointSelector waypointSelector = new WaypointSelector();
        public NavigationZoneSelector navZoneSelector = new NavigationZoneSelector();

        public UnityEngine.Terrain terrain = null;

        /// <summary>
        /// Maps a tile's originalId to the prefab object it came from; a later tile with the same
        /// id overwrites an earlier one.
        /// </summary>
        private Dictionary<int, GameObject> _blocIdToPrefabs = new Dictionary<int, GameObject>();
        private TerrainBloc _terrainBloc = null;
        #endregion member

        #region member function
        public void Start() {
            // The start atom gets only an enter direction and the end atom only an exit direction,
            // and both use NONE for the other side.
            _terrainBloc = new TerrainBloc(width, height, new BlocAtom(startX, startY, startDirection, Direction.NONE), new BlocAtom(endX, endY, Direction.NONE, endDirection));
            GenerateSolution();
        }

        public void Dot() {
            DotVisitor dv = new DotVisitor(width, height);
            // Dot works only after Start, since _terrainBloc is created there.
            _terrainBloc.PreOrderTraversal(_terrainBloc.rootNode, dv);
        }

        public void GenerateSolution()
        {
            Fentanor.AI.Core.Msa.Environment environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);

            Graph<Vector3> pathGraph     = null;
            Graph<Vector3> navzoneGraph  = null;
            if(environment != null)
            {
                if(waypointSelector.followAtStart)
                {
                    pathGraph = environment.pathManager.GetWaypointsGraph(waypointSelector.pathName);
                    // PopGraph is called until numMerge reaches zero, so the push at the end of
                    // this method acts on the graph with no merged sub-graphs left.
                    while (pathGraph.numMerge > 0)
                        pathGraph.PopGraph();
                }
                if(navZoneSelector.followAtStart)
                {
                    navzoneGraph = environment.pathManager.GetWaypointsGraph(navZoneSelector.pathName);
                    while (navzoneGraph.numMerge > 0)
                        navzoneGraph.PopGraph();
                }
            }
            
            _terrainBloc.ClearUnitBloc();
            foreach (UnitBlocController unitBloc in unitBlocs)
            {
                // Every tile is registered again after ClearUnitBloc, so changes to unitBlocs are
                // picked up on each call.
                _terrainBloc.AddUnitBloc(unitBloc.unitBloc, 3);

                _blocIdToPrefabs[unitBloc.unitBloc.originalId] = unitBloc.gameObject;
            }

            bool bSolutionFound = false;
            int retry = 0;
            // retry++ < 5 allows attempts while retry is 0 to 4, so there are at most five tries;
            // the loop stops at the first success.
            while (!bSolutionFound && retry++ < 5)
            {
                bSolutionFound = _terrainBloc.GenerateSolution();
            }

            if (bSolutionFound)
            {
                UnitBlocListVisitor visitor = new UnitBlocListVisitor();
                _terrainBloc.PreOrderTraversal(_terrainBloc.rootNode, visitor);
                List<TerrainBlocNode> terrainList = visitor.GetData();

                List<Transform> childTransform = new List<Transform>(GetComponentsInChildren<Transform>());
                // Walking backwards destroys existing children, including earlier tiles and debug
                // cubes, while keeping this object itself.
                for (int i = childTransform.Count - 1; i >= 0; --i)
                {
                    if (childTransform[i].gameObject != gameObject)
                        DestroyImmediate(childTransform[i].gameObject);
                }

                if (displayDebug)
                {
                    GameObject goDebugPlan = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    Renderer debugPlanRend = goDebugPlan.GetComponent<Renderer>();
                    debugPlanRend.material.shader = Shader.Find("Transparent/Diffuse");
                    debugPlanRend.material.color = new Color(0.1f, 0.1f, 0.1f, 0.1f);
                    // The translucent plane is centred on the layout, e.g. width 10, height 10,
                    // scale 2 gives centre (10, 0, 10) and size 20 by 20.
                    goDebugPlan.transform.position = new Vector3(width / 2.0f, 0, height / 2.0f) * scale;
                    goDebugPlan.transform.localScale = new Vector3(width * scale, 0.01f, height * scale);
                    goDebugPlan.transform.SetParent(transform, false);
                    Destroy(goDebugPlan.GetComponent<Collider>());
                }

                // Both graphs start empty; each tile graph is chained on in traversal order.
                Graph<Vector3> terrainPathGraph = new Graph<Vector3>(true);
                Graph<Vector3> terrainNavzoneGraph = new Graph<Vector3>(true);


                bool isSpawnFound = false;
                Vector3 spawn = Vector3.zero;
                foreach (TerrainBlocNode unitBlocNode in terrainList)
                {
                    if (unitBlocNode.content != null)
                    {
                        // position is the tile's grid cell, and end is that cell plus the tile's
                        // end atom offset.
                        Vector3 position = new Vector3(unitBlocNode.currentX, 0, unitBlocNode.currentY);
                        Vector3 end      = new Vector3(unitBlocNode.currentX + unitBlocNode.content.end.positionX, 0, unitBlocNode.currentY + unitBlocNode.content.end.positionY);

                        Color color = new Color(UnityEngine.Random.Range(0.0f, 1.0f),
                                                UnityEngine.Random.Range(0.0f, 1.0f),
                                                UnityEngine.Random.Range(0.0f, 1.0f),
                                                0.2f);

                        UnitBloc unitBloc = unitBlocNode.content;
                        GameObject goUnitBloc = GameObject.Instantiate(_blocIdToPrefabs[unitBloc.originalId]);
                        Vector3 offset = Vector3.zero;
                        // The rotation is about the prefab pivot at the cell corner. For the unit
                        // square, 90° maps it to z in [-1,0], 180° to [-1,0] on both axes and 270°
                        // to x in [-1,0]. The offsets shift it back into the cell, e.g. (0,0,1)
                        // for 90°.
                        switch (unitBloc.rotation)
                        {
                            case 90:
                                offset.Set(0, 0, 1);
                                break;
                            case 180:
                                offset.Set(1, 0, 1);
                                break;
                            case 270:
                                offset.Set(1, 0, 0);
                                break;
                        }
                        goUnitBloc.transform.position = (position + offset) * scale;
                        goUnitBloc.transform.rotation = Quaternion.AngleAxis(unitBloc.rotation, Vector3.up);
                        // With worldPositionStays false, the position and rotation just set become
                        // local to this controller, so the layout moves with it.
                        goUnitBloc.transform.SetParent(transform, false);

                        // Height snapping runs after parenting, so it reads final world positions.
                        AdaptContentToTerrain(terrain, goUnitBloc);

                        if(!isSpawnFound)
                        {
                            isSpawnFound = true;
                            // The spawn is the world position of the first placed tile, and it is
                            // the anchor used to attach the combined graphs below.
                            spawn = goUnitBloc.transform.position;
                        }

                        UnitBlocController blocController = goUnitBloc.GetComponent<UnitBlocController>();
                        if (blocController.waypointController != null)
                        {
                            blocController.waypointController.BuildGraph();
                            // Each tile graph is merged by linking the last node merged so far
                            // (null for the first tile) to the tile graph's first node. Its source
                            // object is then destroyed.
                            terrainPathGraph.MergeGraph(blocController.waypointController.graph, terrainPathGraph.NumNodes == 0 ? null : terrainPathGraph.Nodes[terrainPathGraph.NumNodes - 1], blocController.waypointController.graph.Nodes[0]);
                            Destroy(blocController.waypointController.gameObject);
                        }
                        if (blocController.navigationController != null)
                        {
                            blocController.navigationController.BuildGraph();
                            terrainNavzoneGraph.MergeGraph(blocController.navigationController.graph, terrainNavzoneGraph.NumNodes == 0 ? null : terrainNavzoneGraph.Nodes[terrainNavzoneGraph.NumNodes - 1], blocController.navigationController.graph.Nodes[0]);
                            Destroy(blocController.navigationController.gameObject);
                        }

                        if (displayDebug)
                        {
                            GameObject goDebugStart = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            Renderer debugStartRend = goDebugStart.GetComponent<Renderer>();
                            debugStartRend.material.shader = Shader.Find("Transparent/Diffuse");
                            debugStartRend.material.color = color;
                            // Debug cubes sit at cell centres (+0.5), one colour per tile, for the
                            // start cell, each mid atom and the end cell.
                            goDebugStart.transform.position = (position + new Vector3(0.5f, 0, 0.5f)) * scale;
                            goDebugStart.transform.rotation = Quaternion.identity;
                            goDebugStart.transform.localScale = Vector3.one * scale;
                            goDebugStart.transform.SetParent(transform, false);
                            Destroy(goDebugStart.GetComponent<Collider>());

                            foreach (BlocAtom blocAtom in unitBlocNode.content.midAtoms)
                            {
                                GameObject goDebugMidAtom = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                Renderer debugMidAtomRend = goDebugMidAtom.GetComponent<Renderer>();
                                debugMidAtomRend.material.shader = Shader.Find("Transparent/Diffuse");
                                debugMidAtomRend.material.color = color;
                                goDebugMidAtom.transform.position = (position + new Vector3(.5f, 0, .5f) + new Vector3(blocAtom.positionX, 0, blocAtom.positionY)) * scale;
                                goDebugMidAtom.transform.rotation = Quaternion.identity;
                                goDebugMidAtom.transform.localScale = Vector3.one * scale;
                                goDebugMidAtom.transform.SetParent(transform, false);
                                Destroy(goDebugMidAtom.GetComponent<Collider>());
                            }

                            GameObject goDebugEnd = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            Renderer debugEndRend = goDebugEnd.GetComponent<Renderer>();
                            debugEndRend.material.shader = Shader.Find("Transparent/Diffuse");
                            debugEndRend.material.color = color;
                            goDebugEnd.transform.position = (end + new Vector3(0.5f, 0, 0.5f)) * scale;
                            goDebugEnd.transform.rotation = Quaternion.identity;
                            goDebugEnd.transform.localScale = Vector3.one * scale;
                            goDebugEnd.transform.SetParent(transform, false);
                            Destroy(goDebugEnd.GetComponent<Collider>());
                        }
                    }
                }

                // Generate global graph from previously generated tile graph
                if ( navzoneGraph != null && navZoneSelector.followAtStart)
                {
                    // navzoneGraph is non-null only when an environment was found, so environment
                    // is usable here.
                    GraphNode<Vector3> nearestNodeFromStart = navzoneGraph.GetNearestNodeFrom(spawn);
                    Graph<Capsule> navzone = environment.navzoneManager.GetWaypointsGraph(navZoneSelector.pathName);

                    // A layout whose tiles hold no zones has no chain to push.
                    if (terrainNavzoneGraph.NumNodes > 0)
                        navzoneGraph.PushGraph(terrainNavzoneGraph, terrainNavzoneGraph.Nodes[0], terrainNavzoneGraph.Nodes[terrainNavzoneGraph.NumNodes -1 ], nearestNodeFromStart);
                    // The zone radius and orientation correction scale come from the first node of
                    // the named capsule graph, so that graph must have at least one node.
                    Fentanor.AI.Pathfinding.NavigationZone.BuildGraphFrom(navzoneGraph,
                                                              navzone.Nodes[0].Content.radius,
                                                              navzone.Nodes[0].DataContainer.Get<float>("orientationCorrectionScale"),
                                                              navzone);
                    environment.navzoneManager.MergeSubGraphOf(navZoneSelector.pathName);
                }

                if(pathGraph != null && waypointSelector.followAtStart)
                {
                    GraphNode<Vector3> nearestNodeFromStart = pathGraph.GetNearestNodeFrom(spawn);
                    // The waypoint chain is attached like the zone chain, from its first to its
                    // last node, at the node nearest the spawn, but no zones are rebuilt.
                    if (terrainPathGraph.NumNodes > 0)
                        pathGraph.PushGraph(terrainPathGraph, terrainPathGraph.Nodes[0], terrainPathGraph.Nodes[terrainPathGraph.NumNodes - 1], nearestNodeFromStart);
                }
            }

            return;
        }

        public void AdaptContentToTerrain(UnityEngine.Terrain terrain, GameObject gameObject)
        {
            // With no terrain, nothing is moved.
            if (terrain != null)
            {
                Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < allTransforms.Length; ++i)
                {
                    Transform currTransform = allTransforms[i];

                    // The check is on the root object passed in, not on currTransform, so a root
                    // holding a Canvas leaves the whole hierarchy unmoved.
                    if (gameObject.GetComponent<Canvas>() != null)
                        continue;

                    // Hack for ignore renderer with children
                    if (currTransform.childCount == 0)
                    {
                        // Only leaf transforms are moved; moving a parent would also carry its
                        // children.
                        Renderer renderer = currTransform.gameObject.GetComponent<Renderer>();

                        // Move wall down
                        float x = currTransform.position.x;
                        float z = currTransform.position.z;
                        float y = GetHeight(terrain, x, z);
                        if (renderer != null)
                            y += renderer.bounds.size.y < 1 ? 0.2f : 0;
                        currTransform.position = new Vector3(x, y, z);
                    }
                }
            }
        }
        /// <summary>
        /// terrain must be non-null here; AdaptContentToTerrain checks this before calling.
        /// </summary>
        public float GetHeight(UnityEngine.Terrain terrain, float worldX, float worldZ) {
            // get height of map for the wall is ok
            TerrainData terrainData = terrain.terrainData;
            Vector3 terrainPosition = terrain.transform.position;
            return GetHeightFromData(terrainData, terrainPosition, worldX, worldZ);
        }

        private float GetHeightFromData(TerrainData terrainData, Vector3 terrainPosition, float worldX, float worldZ) {
            // World x/z is turned into a fraction of the terrain size and then into a truncated
            // heightmap index. Example: terrain at x = 0, size 100, width 513, worldX 50 gives
            // 256.5 and then 256. Adding terrainPosition.y turns the sample into a world height.
            return terrainData.GetHeight((int)(((worldX - terrainPosition.x) / terrainData.size.x) * terrainData.heightmapWidth), (int)(((worldZ - terrainPosition.z) / terrainData.size.z) * terrainData.heightmapHeight)) + terrainPosition.y;
        }
        #endregion member function
    }
}
