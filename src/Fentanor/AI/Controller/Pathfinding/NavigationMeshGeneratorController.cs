/*
 * Builds a navigation mesh from the scene's terrain and marked static objects in a series of
 * steps, spread over successive render calls, and optionally draws each intermediate stage as
 * gizmos. BuildNavMesh only arms the run by setting computing and step; OnRenderObject then runs
 * one stage per call, from the solid heightfield to convex sub-regions, and at the end merges the
 * resulting polygon graph into the navigation controller's waypoint graph. The solid and open
 * heightfields are shared between the stage methods and the display methods. FindTerrain must run
 * before a build, and the display code is skipped while a build is running.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics;
using Fentanor;
using Fentanor.AI.Navmesh;
using Fentanor.Collections;
using Fentanor.Type.Shape;

namespace Fentanor.AI.Controller.Pathfinding
{
    /// <summary>
    /// ExecuteInEditMode makes Unity call OnRenderObject and OnDrawGizmos outside play mode, so a
    /// build advances one stage per rendered camera in the editor as well.
    /// </summary>
    [ExecuteInEditMode]
	[AddComponentMenu("Fentanor/Pathfinding/NavigationMeshGenerator")]
	public class NavigationMeshGeneratorController : MonoBehaviour
    {
        /// <summary>
        /// Target whose layer and graphKey pick the waypoint graph that receives the finished
        /// polygons; when null, the build still runs but its result is not merged anywhere.
        /// </summary>
        public NavigationMeshController navmeshController = null;

        /* editor variables */

        public float width = 0f;
        /// <summary>
        /// Together with width, depth and height are passed unchanged to the SolidHeighfield
        /// constructor and bound the volume that is voxelised.
        /// </summary>
        public float depth = 0f;
        public float height = 0f;
        /// <summary>
        /// Passed as the last SolidHeighfield argument; the default of float.MinValue sets no lower
        /// limit.
        /// </summary>
        public float minWalkableY = float.MinValue;
        /// <summary>
        /// Horizontal and vertical voxel sizes for the solid heightfield; cellSize is also the
        /// width of every gizmo cube drawn below.
        /// </summary>
        public float cellSize = 0f;
        public float cellheight = 0f;
        
        /// <summary>
        /// Slope threshold passed to the solid heightfield, and the point where DisplaySpanNormals
        /// switches from red to green shading.
        /// </summary>
        public float maxDot = 0f;
        /// <summary>
        /// deltaHeight and stepHeight are handed to the OpenHeighfield constructor in step 2.
        /// </summary>
        public float deltaHeight = 0f;

        /// <summary>
        /// Passed to SolidHeighfield alongside the sizes, while stepHeight below goes to the open
        /// heightfield.
        /// </summary>
        public float solidSpanDelta = 0f;
        public float stepHeight = 0f;

        /// <summary>
        /// Threshold passed to MergeSmallRegions in step 9.
        /// </summary>
        public int regionMinSize = 0;

        /// <summary>
        /// Number of Trimspans passes in step 4; zero or a negative value skips trimming.
        /// </summary>
        public int numBorderTrim = 0;

        /// <summary>
        /// Distance passed to ComputeMandatoriesVertices in step 15.
        /// </summary>
        public float maxEdgeDistance = 0f;

        /// <summary>
        /// Optional texture handed to the solid heightfield through SetMask before the terrain is
        /// sampled.
        /// </summary>
        public Texture2D mask = null;

        /// <summary>
        /// Each display flag enables one gizmo view in OnDrawGizmos; several can be on at once.
        /// </summary>
        public bool displaySolidHeightField = false;
        public bool displayOpenHeightField = false;
        public bool displaySpanNormals = false;
        public bool displayNeighboursField = false;
        public bool displayBorders = false;
        public bool displayDistanceField = false;
        public bool displayRegions = false;
        public bool displayRegionsBorder = false;
        public bool displayRegionsContour = false;
        public bool displayRegionsConnection = false;
        public bool displayMandatoriesVertices = false;
        public bool displaySimplifiedRegions = false;

        public bool displayConvexSubRegions = false;

        /// <summary>
        /// Serialized but hidden; while true, OnRenderObject advances the pipeline and OnDrawGizmos
        /// draws nothing.
        /// </summary>
        [HideInInspector]
        public bool computing = false;

        /// <summary>
        /// Index of the stage the next OnRenderObject call runs; unlike computing, it is kept out
        /// of Unity's serialized data.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int step = 0;

        [HideInInspector]
        public int numStep = 18;

        /// <summary>
        /// Always describes the stage that will run next, because each case sets the text for the
        /// following one.
        /// </summary>
        [HideInInspector]
        public string message = "";

        /* private variables */

        private SolidHeighfield _solidHeightfield = null;
        /// <summary>
        /// Created in step 2 from the solid heightfield and used by every later stage, by
        /// ComputeNavMesh and by most display views.
        /// </summary>
        private OpenHeighfield _openHeighfield = null;
        /// <summary>
        /// Set by FindTerrain; ComputeSolidHeightfield reads both the terrain and its cached
        /// position.
        /// </summary>
        private UnityEngine.Terrain _terrain = null;
        private Vector3 _terrainPosition = Vector3.zero;

        /// <summary>
        /// Created at step 1 and stopped in the final step; it measures wall-clock time, so idle
        /// time between render calls is counted too.
        /// </summary>
        private Stopwatch _stopWatch = null;

        /// <summary>
        /// True from step 2 onward, including while the remaining stages are still running.
        /// </summary>
        public bool HeighfieldComputed() {
            return _openHeighfield != null;
        }

        /// <summary>
        /// Requires the open heightfield to exist; callers can check HeighfieldComputed first. The
        /// final step calls it after convex sub-regions have been found.
        /// </summary>
        public Graph<Polygon> ComputeNavMesh() {

            return _openHeighfield.GenerateConvexNavMesh();
        }

        /// <summary>
        /// Must run before a build, since step 1 reads the cached terrain. FindObjectOfType returns
        /// null when no Terrain is loaded, and reading its gameObject then throws.
        /// </summary>
        public void FindTerrain() {
            _terrain = FindObjectOfType<UnityEngine.Terrain>();
            _terrainPosition = _terrain.gameObject.transform.position;
        }

        /// <summary>
        /// Only arms the run; the work happens in later OnRenderObject calls, and the terrain must
        /// already be cached by FindTerrain.
        /// </summary>
        public void BuildNavMesh() {
            computing = true;
            step = 1;
            message = "Compute solid heightfield.";
        }

        /// <summary>
        /// The mask is set before FillFromTerrain so the terrain sampling can take it into account;
        /// static meshes and holes are added afterwards in the same step.
        /// </summary>
        private void ComputeSolidHeightfield() {
            _solidHeightfield = new SolidHeighfield(width, depth, height, cellSize, cellheight, maxDot, _terrainPosition, solidSpanDelta, minWalkableY);
            _solidHeightfield.SetMask(mask);
            _solidHeightfield.FillFromTerrain(_terrain);
        }

        /// <summary>
        /// Add the static meshes and the holes of the scene to the solid heightfield.
        /// </summary>
        private void AddStaticNavigationElement() {
            // Static meshes are added first, then holes, all inside step 1 before the open
            // heightfield is built from the result.
            List<StaticNavigationController> controllers = new List<StaticNavigationController>(FindObjectsOfType<StaticNavigationController>());

            foreach(StaticNavigationController controller in controllers) {
                // GetComponentsInChildren includes the controller's own renderer, and a renderer
                // nested under two controllers is added once for each, with that controller's
                // walkable flag.
                List<Renderer> renderers = new List<Renderer>(controller.GetComponentsInChildren<Renderer>());
                foreach(Renderer r in renderers) {
                    _solidHeightfield.AddStaticFromTrianglesMeshObject(r.gameObject, controller.walkable);
                }
            }

            List<HoleNavigationController> holes = new List<HoleNavigationController>(FindObjectsOfType<HoleNavigationController>());
            foreach(HoleNavigationController hole in holes) {
                _solidHeightfield.AddStaticFromHole(hole.holes);
            }
        }

        private void ComputeOpenHeightfield() {
            // Builds from the completed solid heightfield, so it must follow step 1; every later
            // stage works on the object created here.
            _openHeighfield = new OpenHeighfield(_solidHeightfield, this.deltaHeight, this.stepHeight);
        }

        private void ComputeSpanNeighbours() {
            _openHeighfield.LinkNeighboursSpans();
        }

        private void ComputeBorders() {
            _openHeighfield.BorderDetection();
        }

        private void ComputeDistanceField() {
            _openHeighfield.ComputeDistanceField();
        }

        private void OrderSpans() {
            _openHeighfield.OrderSpans();
        }

        private void ComputeRegions() {
            _openHeighfield.FindRegions();
        }

        private void MergeRegions() {
            _openHeighfield.MergeSmallRegions(regionMinSize);
        }

        private void SearchOrphansSpans() {
            _openHeighfield.FixOrphansSpans();
        }

        private void ComputeRegionsBorders() {
            // Any exception from ComputeRegionBorder is discarded, so the run still moves on to
            // contours in the same call.
            try {
                _openHeighfield.ComputeRegionBorder();
            } catch { }
        }

        private void SearchOnePathSpans() {
            _openHeighfield.FixOnePathSpans();
        }

        private void ComputeRegionContour() {
            _openHeighfield.ComputeRegionsContours();
        }

        private void ComputeHolesAndIslands() {
            _openHeighfield.ComputeHolesAndIslands();
        }

        private void DetectMandatoriesVertices() {
            _openHeighfield.ComputeMandatoriesVertices(maxEdgeDistance);
        }

        private void FindConvexSubRegions() {
            _openHeighfield.FindSubRegions();
        }

        private void ComputeTrimBorders() {
            // Each pass calls Trimspans once; with numBorderTrim = 3 the open heightfield is
            // trimmed three times in step 4.
            for(int i = 0; i < numBorderTrim; i++)
                _openHeighfield.Trimspans();
        }

        /// <summary>
        /// Runs exactly one stage per call and then increments step. If a stage throws, the
        /// increment is skipped and the next call repeats that stage. Unity calls this once per
        /// rendering camera, so several cameras can run several stages in one frame.
        /// </summary>
        public void OnRenderObject() {
            if(computing) {
                switch(step) {
                // Steps 1 to 16 each do one stage; when step reaches 17 the default branch
                // finishes the run.
                case 1:
                    _stopWatch = new Stopwatch();
                    _stopWatch.Start();
                    ComputeSolidHeightfield();
                    AddStaticNavigationElement();
                    message = "Compute open heightfield.";
                    break;
                case 2:
                    ComputeOpenHeightfield();
                    message = "Compute span neighbours.";
                    break;
                case 3:
                    // Neighbour links are built before trimming and border detection, which run on
                    // the linked spans.
                    ComputeSpanNeighbours();
                    message = "Trim borders.";
                    break;
                case 4:
                    ComputeTrimBorders();
                    message = "Compute borders.";
                    break;
                case 5:
                    ComputeBorders();
                    message = "Compute distance field.";
                    break;
                case 6:
                    ComputeDistanceField();
                    message = "Order spans.";
                    break;
                case 7:
                    // Spans are ordered after the distance field exists and before regions are
                    // grown in step 8.
                    OrderSpans();
                    message = "Compute regions.";
                    break;
                case 8:
                    ComputeRegions();
                    message = "Merge small regions.";
                    break;
                case 9:
                    // Order of the cleanup stages: small regions are merged, then one-path spans
                    // and orphan spans are fixed before region borders are computed in step 12.
                    MergeRegions();
                    message = "Search one path spans.";
                    break;
                case 10:
                    SearchOnePathSpans();
                    message = "Fix orphans spans.";
                    break;
                case 11:
                    SearchOrphansSpans();
                    message = "Compute regions' borders.";
                    break;
                case 12:
                    ComputeRegionsBorders();
                    message = "Compute regions' contours.";
                    break;
                case 13:
                    ComputeRegionContour();
                    message = "Search holes and island.";
                    break;
                case 14:
                    ComputeHolesAndIslands();
                    message = "Detect mandatories vertices.";
                    break;
                case 15:
                    DetectMandatoriesVertices();
                    message = "Find convex subregions.";
                    break;
                case 16:
                    FindConvexSubRegions();
                    message = "Finalizing.";
                    break;
                // Reached at step 17. It clears computing, so after the final increment to 18 no
                // further stage runs until BuildNavMesh resets step.
                default:
                    computing = false;

                    // Stopped before ComputeNavMesh, so the logged time excludes generating the
                    // final convex polygons.
                    _stopWatch.Stop();
                    // Whole seconds of the run, minutes included, e.g. 75.2 s logs "75.200s".
                    UnityEngine.Debug.Log("NavMesh generation : " + (int)_stopWatch.Elapsed.TotalSeconds + "." + _stopWatch.Elapsed.Milliseconds.ToString("000") + "s");
                    // The polygons join the navmesh that the navmesh controller registered for its layer.
                    if (navmeshController != null)
                        Fentanor.AI.Core.Msa.EnvironmentManager.instance.GetEnvironment(navmeshController.gameObject.layer).navmeshManager.GetWaypointsGraph(navmeshController.graphKey).MergeGraph(ComputeNavMesh());
                    break;
                }

                step++;
            }
        }

        /// <summary>
        /// Green cubes are walkable solid spans and red are not, each spanning floor to ceil. The
        /// 0.5 offset is in world units and does not depend on cellSize.
        /// </summary>
        private void DisplaySolidHeighfield() {
            int w = _solidHeightfield.matrix.GetLength(0);
            int h = _solidHeightfield.matrix.GetLength(1);

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(SolidSpan span in _solidHeightfield.matrix[i, j].spans) {
                        Gizmos.color = span.walkable ? Color.green : Color.red;
                        Gizmos.DrawWireCube(new Vector3(span.xposition + 0.5f, (span.ceil + span.floor) / 2f, span.zposition + 0.5f), new Vector3(cellSize, span.ceil - span.floor, cellSize));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a flat marker at each span's ceiling, coloured by how its normal dot compares with
        /// maxDot.
        /// </summary>
        private void DisplaySpanNormals() {
            int w = _solidHeightfield.matrix.GetLength(0);
            int h = _solidHeightfield.matrix.GetLength(1);

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(SolidSpan span in _solidHeightfield.matrix[i, j].spans) {
                        float normalDot = span.normalDot;

                        Color color = Color.white;
                        // With maxDot 0.7, a dot of 0.85 gives green times (0.15 / 0.3) = 0.5, and
                        // a dot of 0.35 gives red times (0.35 / 0.7) = 0.5. With maxDot 0, every
                        // positive dot takes the green branch, so the division by maxDot is never
                        // reached.
                        if(normalDot > maxDot)
                            color = Color.green * ((normalDot - maxDot) / (1 - maxDot));
                        else if(normalDot <= 0)
                            color = Color.red;
                        else
                            color = Color.red * ((maxDot - normalDot) / maxDot);

                        // Multiplying a Unity Color by a float scales alpha too, so alpha is set
                        // back to 1 to keep dim colours visible.
                        color.a = 1;

                        Gizmos.color = color;
                        Gizmos.DrawWireCube(new Vector3(span.xposition + 0.5f, span.ceil, span.zposition + 0.5f), new Vector3(cellSize, 1, cellSize));
                    }
                }
            }
        }

        /// <summary>
        /// Yellow cubes are walkable open spans and blue are not, drawn from floor to ceil at each
        /// span's original position.
        /// </summary>
        private void DisplayOpenHeighfield() {
            int w = _openHeighfield.matrix.GetLength(0);
            int h = _openHeighfield.matrix.GetLength(1);

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(OpenSpan span in _openHeighfield.matrix[i, j].spans) {
                        Gizmos.color = span.walkable ? Color.yellow : Color.blue;
                        Gizmos.DrawWireCube(new Vector3(span.originalPosition.x + 0.5f, (span.ceil + span.floor) / 2f, span.originalPosition.z + 0.5f), new Vector3(cellSize, span.ceil - span.floor, cellSize));
                    }
                }
            }
        }

        private void DisplayNeighboursField() {
            int w = _openHeighfield.matrix.GetLength(0);
            int h = _openHeighfield.matrix.GetLength(1);

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(OpenSpan span in _openHeighfield.matrix[i, j].spans) {
                        // Counts 0 to 4 each get a colour. There is no default branch, so any
                        // other count keeps the colour set for the previous span.
                        switch(span.numNeighbours) {
                        case 0:
                            Gizmos.color = Color.black;
                            break;
                        case 1:
                            Gizmos.color = Color.gray;
                            break;
                        case 2:
                            Gizmos.color = Color.blue;
                            break;
                        case 3:
                            Gizmos.color = Color.cyan;
                            break;
                        case 4:
                            Gizmos.color = Color.white;
                            break;
                        }

                        Gizmos.DrawWireCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize, 1f, cellSize));
                    }
                }
            }
        }

        private void DisplayBorders() {
            int w = _openHeighfield.matrix.GetLength(0);
            int h = _openHeighfield.matrix.GetLength(1);

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(OpenSpan span in _openHeighfield.matrix[i, j].spans) {

                        // Only walkable spans are shown; black marks spans whose border distance
                        // is 0, white marks every other span.
                        if(!span.walkable)
                            continue;

                        if(span.borderDistance == 0)
                            Gizmos.color = Color.black;
                        else
                            Gizmos.color = Color.white;

                        Gizmos.DrawWireCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize, 1, cellSize));
                    }
                }
            }
        }

        private void DisplayDistanceField() {
            int w = _openHeighfield.matrix.GetLength(0);
            int h = _openHeighfield.matrix.GetLength(1);
            
            // Brightness is borderDistance / maxBorderDist. With a maximum of 6, a span at
            // distance 3 is drawn mid-grey and a span at 6 is white. Unlike DisplayBorders,
            // unwalkable spans are included.
            float maxBorderDistance = this._openHeighfield.maxBorderDist;

            for(int i = 0; i < w; i++) {
                for(int j = 0; j < h; j++) {
                    foreach(OpenSpan span in _openHeighfield.matrix[i, j].spans) {

                        if(span.borderDistance == 0) {
                            Gizmos.color = Color.black;
                        } else {
                            Gizmos.color = new Color(span.borderDistance / maxBorderDistance, span.borderDistance / maxBorderDistance, span.borderDistance / maxBorderDistance, 1);
                        }

                        Gizmos.DrawCube(new Vector3(span.originalPosition.x + 0.5f, (span.ceil + span.floor) / 2f, span.originalPosition.z + 0.5f), new Vector3(cellSize, 2, cellSize));
                    }
                }
            }
        }

        private void DisplayRegions() {
            // Passes true to GetRegions, as do the border, contour, connection and
            // mandatory-vertex views; the simplified and convex views pass false.
            List<Region> regions = this._openHeighfield.GetRegions(true);

            for(int i = 0; i < regions.Count; i++) {
                foreach(OpenSpan span in regions[i].spans) {
                    Gizmos.color = regions[i].color;
                    Gizmos.DrawWireCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize, 1, cellSize));
                }
            }
        }

        private void DisplayRegionsConnections() {
            int maxConnections = 0;

            List<Region> regions = this._openHeighfield.GetRegions(true);

            foreach(Region region in regions) {
                maxConnections = Mathf.Max(maxConnections, region.connectedRegions.Count());
            }

            // Returns when no region has any connection, which also avoids dividing 0 by 0 below.
            if(maxConnections == 0)
                return;

            for(int i = 0; i < regions.Count; i++) {
                Region region = regions[i];
                // Regions with the most connections are white. With a maximum of 4, a region with
                // 2 connections gets grey 0.5.
                float color = (float) region.connectedRegions.Count() / maxConnections;

                Gizmos.color = new Color(color, color, color, 1);

                foreach(OpenSpan span in regions[i].spans) {
                    Gizmos.DrawWireCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize, 1, cellSize));
                }
            }
        }

        private void DisplayRegionsBorders() {
            List<Region> regions = this._openHeighfield.GetRegions(true);

            for(int i = 0; i < regions.Count; i++) {
                if(regions[i] != null && regions[i].borders != null) {
                    // Each region's border spans are drawn as solid cubes in the region's colour;
                    // null regions, lists and spans are skipped.
                    foreach(OpenSpan span in regions[i].borders) {
                        if(span != null) {
                            Gizmos.color = regions[i].color;
                            Gizmos.DrawCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize, 1, cellSize));
                        }
                    }
                }
            }
        }

        private void DisplayRegionsContours() {
            List<Region> regions = this._openHeighfield.GetRegions(true);

            for(int i = 0; i < regions.Count; i++) {
                if(regions[i] != null && regions[i].contours != null) {
                    Region region = regions[i];
                    Gizmos.color = region.color;

                    foreach(List<OpenSpan> spans in region.contours) {
                        if(spans == null)
                            continue;

                        // The modulo joins the last point back to the first, so each contour is
                        // drawn as a closed loop. Lines use originalPosition directly, without the
                        // 0.5 offset used for cubes.
                        for(int j = 0; j < spans.Count; j++) {
                            if(spans[j] != null)
                                Gizmos.DrawLine(spans[j].originalPosition, spans[(j + 1) % spans.Count].originalPosition);
                        }
                    }

                }
            }
        }

        private void DisplayMandatoryVertices() {
            List<Region> regions = this._openHeighfield.GetRegions(true);

            for(int i = 0; i < regions.Count; i++) {
                if(regions[i] != null && regions[i].mandatoryVertices != null) {
                    Region region = regions[i];
                    Gizmos.color = region.color;

                    foreach(List<OpenSpan> spans in region.mandatoryVertices) {
                        foreach(OpenSpan span in spans) {
                            if(span != null)
                                Gizmos.DrawCube(new Vector3(span.originalPosition.x + 0.5f, span.floor, span.originalPosition.z + 0.5f), new Vector3(cellSize / 2, 2, cellSize / 2));
                        }
                    }
                }
            }
        }

        private void DisplaySimplifiedRegions() {
            List<Region> regions = this._openHeighfield.GetRegions(false);

            for(int i = 0; i < regions.Count; i++) {
                if(regions[i] != null && regions[i].mandatoryVertices != null) {
                    Region region = regions[i];
                    Gizmos.color = region.color;

                    foreach(List<OpenSpan> spans in region.mandatoryVertices) {
                        // Draws each mandatory-vertex list as a closed polygon, which gives the
                        // simplified outline of the region.
                        for(int j = 0; j < spans.Count; j++) {
                            if(spans[j] != null)
                                Gizmos.DrawLine(spans[j].originalPosition, spans[(j + 1) % spans.Count].originalPosition);
                        }
                    }
                }
            }
        }

        private void DisplayConvexSubRegions() {
            List<Region> regions = this._openHeighfield.GetRegions(false);

            for(int i = 0; i < regions.Count; i++) {
                Region region = regions[i];

                if(region != null) {
                    Gizmos.color = region.color;
                    Graph<Polygon> graph = region.subRegionGraph;

                    // Breadth-first walk of the region's polygon graph starting from its first
                    // node, so only polygons reachable from that node are drawn.
                    var visited = new HashSet<int>();
                    var queue = new Queue<GraphNode<Polygon>>();

                    // Regions with an empty sub-region graph are skipped, so First is only called
                    // when at least one node exists.
                    if(region.subRegionGraph.Nodes.Count > 0) {
                        queue.Enqueue(graph.First());

                        while(queue.Count > 0) {
                            GraphNode<Polygon> node = queue.Dequeue();
                            // Nodes are marked when dequeued, not when queued, and each dequeue
                            // draws its polygon's outline.
                            visited.Add(node.id);

                            foreach(GraphEdge<Polygon> edge in node.Edges) {
                                if(!visited.Contains(edge.endNode.id))
                                    queue.Enqueue(edge.endNode);
                            }

                            for(int j = 0; j < node.Content.points.Count; j++) {
                                // Connects consecutive polygon points and wraps from the last back
                                // to the first to close the outline.
                                Gizmos.DrawLine(node.Content.points[j], node.Content.points[(j + 1) % node.Content.points.Count]);
                            }
                        }
                    }
                }

                
            }
        }

        // Display daemon
        public void OnDrawGizmos() {
            // While a build runs the heightfields are only partly built, so nothing is drawn until
            // computing is false.
            if(computing)
                return;

            // Each view needs its flag and the heightfield it reads. The first two use the solid
            // heightfield, and every view after them uses the open heightfield.
            if(displaySolidHeightField && _solidHeightfield != null)
                DisplaySolidHeighfield();

            if(displaySpanNormals && _solidHeightfield != null)
                DisplaySpanNormals();

            if(displayOpenHeightField && _openHeighfield != null)
                DisplayOpenHeighfield();

            if(displayNeighboursField && _openHeighfield != null)
                DisplayNeighboursField();

            if(displayBorders && _openHeighfield != null)
                DisplayBorders();

            if(displayDistanceField && _openHeighfield != null)
                DisplayDistanceField();

            if(displayRegions && _openHeighfield != null)
                DisplayRegions();

            if(displayRegionsBorder && _openHeighfield != null)
                DisplayRegionsBorders();

            if(displayRegionsContour && _openHeighfield != null)
                DisplayRegionsContours();

            if(displayRegionsConnection && _openHeighfield != null)
                DisplayRegionsConnections();

            if(displayMandatoriesVertices && _openHeighfield != null)
                DisplayMandatoryVertices();

            if(displaySimplifiedRegions && _openHeighfield != null)
                DisplaySimplifiedRegions();

            if(displayConvexSubRegions && _openHeighfield != null)
                DisplayConvexSubRegions();
        }
    }
}
