/*
 * Turns the WaypointController components under this object into a Graph<Vector3> of positions.
 * BuildGraph creates the shared _graph or clears it. A first pass makes one node per waypoint and
 * copies the waypoint's size, smoothness, lock flag and raw data into the node's DataContainer. A
 * second pass binds the nodes along each waypoint's connexions, and then the static distance
 * functions are installed. Subclasses choose through GetOrientedPropery whether the graph is
 * oriented.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

using Fentanor.Collections;
using Fentanor.AI.Core.Msa.Module;

namespace Fentanor.AI.Controller
{
    public abstract class AbstractPathController : MonoBehaviour
    {
    /*------------------------------------------------------------------------*/
    /* Attributes
    /*-----------*/

    protected Graph<Vector3> _graph = null;

    /*------------------------------------------------------------------------*/
    /* Properties
    /*-----------*/
        
    public Graph<Vector3> graph
    {
        get
        {
            return _graph;
        }
    }

    /*------------------------------------------------------------------------*/
    /* Methods
    /*--------*/

    public abstract bool GetOrientedPropery();

    /*------------------------------------------------------------------------*/
    /* Protected Methods
    /*------------------*/

        protected void CleanChildren()
        {
            WaypointController w;
            WaypointController[] waypoints;

            // GetComponentsInChildren also returns a component on this object itself, which is why
            // the loop spares this gameObject; Destroy takes effect at the end of the frame.
            waypoints = GetComponentsInChildren<WaypointController>();
            for (int i = 0; i < waypoints.Length; ++i)
            {
                w = waypoints[i];
                if (w.gameObject != this.gameObject)
                    Destroy(w.gameObject);
            }
        }

        public virtual void BuildGraph()
        {
            Dictionary<WaypointController, GraphNode<Vector3>> mapping;
            MethodInfo method;
            System.Type tpRaw;
            WaypointController origin;
            int typeId;
            System.Type realType;

            // The orientation flag is read only when the graph is first created, so later calls
            // keep the orientation they started with.
            if (_graph == null )
                _graph = new Graph<Vector3>(GetOrientedPropery());
            else
                _graph.Clear();

            mapping = new Dictionary<WaypointController, GraphNode<Vector3>>();

            // Set is looked up once and made generic for each entry below, so each raw value is
            // stored under its real type rather than as object.
            method = typeof(DataContainer).GetMethod("Set");
            tpRaw = typeof(BlackboardRawData);
            WaypointController[] waypoints = GetComponentsInChildren<WaypointController>();
            for (int i = 0; i < waypoints.Length; ++i)
            {
                origin = waypoints[i];

                if ( origin.tagName != string.Empty && origin.tagName != "")
                    mapping[origin] = new GraphNode<Vector3>(origin.gameObject.transform.position, origin.tagName);
                else
                    mapping[origin] = new GraphNode<Vector3>(origin.gameObject.transform.position);

                // navZoneSize is stored only when the waypoint overrides it, so other nodes have
                // no such key.
                if ( origin.overrideSize )
                    mapping[origin].DataContainer.Set<float>("navZoneSize", origin.navZoneSize);

                mapping[origin].DataContainer.Set<bool>("breakSmoothness", origin.breakSmoothness);
                mapping[origin].locked = origin.locked;

                _graph.AddNode(mapping[origin]);
                if (origin.dataContainer.rawList.Count > 0)
                {
                    foreach (var raw in origin.dataContainer.rawList)
                    {
                        typeId = raw.typeId;
                        realType = BlackboardRawData.types[typeId];
                        // Type ids up to basicType read a field named after the type, so a float
                        // entry reads SingleValue; higher ids index customData, so typeId
                        // basicType + 1 maps to index 0.
                        if (typeId <= BlackboardRawData.basicType)
                        {
                            MethodInfo mi = method.MakeGenericMethod(realType);
                            mi.Invoke(mapping[origin].DataContainer, new[] { raw.key, tpRaw.GetField(realType.Name + "Value").GetValue(raw) });
                        }
                        else
                        {
                            MethodInfo mi = method.MakeGenericMethod(realType);
                            mi.Invoke(mapping[origin].DataContainer, new object[] { raw.key, raw.customData[typeId - BlackboardRawData.basicType - 1] });
                        }
                    }
                }

                // If several waypoints are flagged as start, the last one visited becomes the
                // current node.
                if (origin.startNode)
                    _graph.CurrentNode = mapping[origin];
            }

            // Binding waits for a second pass so that every connection target already has a node;
            // a connexion to a waypoint outside this hierarchy is not in mapping, and the lookup
            // throws.
            waypoints = GetComponentsInChildren<WaypointController>();
            for (int i = 0; i < waypoints.Length; ++i)
            {
                origin = waypoints[i];
                foreach (var nw in origin.connexions)
                {
                    if ( nw.waypointController != null )
                        _graph.BindNodes(mapping[origin], mapping[nw.waypointController], nw.weight);
                }
            }

            _graph.SetContainsFunction(NearWaypoint);
            _graph.SetDistanceFunction(Distance);
        }

        /// <summary>
        /// Returns the straight-line distance from position to the node's point, installed as the
        /// graph's contains measure.
        /// </summary>
        public static float NearWaypoint(GraphNode<Vector3> node, Vector3 position)
        {
            return Vector3.Distance(position, node.Content);
        }

        public static float Distance(GraphNode<Vector3> node1, GraphNode<Vector3> node2)
        {
            return Vector3.Distance(node1.Content, node2.Content);
        }
    }
}
