/*
 * Stores graphs of one node type: a single navMesh, waypoint graphs under string keys, and
 * sub-graphs attached to a main graph's key. A sub-graph key is kept out of the main graphs:
 * registering it removes any main graph with that key, and adding a main graph under it is
 * ignored. MergeSubGraphOf folds attached sub-graphs into their main graph on demand, and Dispose
 * clears everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;
using Fentanor.Collections;

namespace Fentanor.AI.Core.Msa
{
	//################//################//
	/*					Path Section
	 *		handling of paths (waypoints, navmesh)
	 */
	//################//################//
	public class PathManager<T>
	{
		public Graph<T>	navMesh										{   get { return _navMesh;              }
        																set	{ _navMesh = value; 		}}
		/// <summary>
		/// Keys in the order the main graphs were added, kept in step with the main-graph
		/// dictionary.
		/// </summary>
		public List<string>	pathKeys								{   get { return _pathkeys;				}    }
		public int			numWaypoitsGraph						{   get { return _pathIdToWaypointGraph.Count;        }	}

		private Graph<T> _navMesh            						= null;
		private Dictionary<string, Graph<T>> _pathIdToWaypointGraph = new Dictionary<string, Graph<T>>();
		private Dictionary<string, List<Graph<T>>> _pathIdToSubGraph = new Dictionary<string, List<Graph<T>>>();
		private List<string> _pathkeys								= new List<string>();
		private Dictionary<string, string> _subGraphKeys			= new Dictionary<string, string>();
		private Dictionary<string, Graph<T>> _subGraphKeyToGraph	= new Dictionary<string, Graph<T>>();
		
		#region API
		public Graph<T> GetWaypointsGraph(string key)
		{
			//can be null
			if(_pathIdToWaypointGraph.ContainsKey(key)) return _pathIdToWaypointGraph[key];
			else return null;
		}
		public string GetWaypointsGraphKey(Graph<T> graph)
		{
			// Linear scan comparing references, so a distinct graph with equal content is not
			// matched; returns an empty string when no key holds the graph.
			foreach(string key in _pathIdToWaypointGraph.Keys)
				if((object)_pathIdToWaypointGraph[key] == (object)graph) return key;
			return string.Empty;
		}

		public void AddWaypointsGraph(string key, Graph<T> waypointsGraph)
		{
			// A duplicate main key throws, while a key already used by a sub-graph is silently
			// skipped.
			if(_pathIdToWaypointGraph.ContainsKey(key))
			{
				throw new Exception("This waypointgraph already exists.");
			}
			//it's a subGraph we dont want it as independant graph no
			else if(_subGraphKeys.ContainsKey(key))
			{
			}
			else
			{
				_pathIdToWaypointGraph[key] = waypointsGraph;
				_pathkeys.Add(key);
			}
		}
		public void RemoveSubGraph(string mainGraphKey, string subGraphKey)
		{
			// Removes only when the sub-graph is attached to this main key; a key registered under
			// another main graph throws as well.
			if(_subGraphKeys.ContainsKey(subGraphKey) && _subGraphKeys[subGraphKey] == mainGraphKey)
			{
				_pathIdToSubGraph[mainGraphKey].Remove( _subGraphKeyToGraph[subGraphKey] );
				_subGraphKeyToGraph.Remove(subGraphKey);
				_subGraphKeys.Remove(subGraphKey);
			}
			else
			{
				throw new Exception("This subGraph does not exist.");
			}
		}
		
		public void RegisterSubGraph(string mainGraphKey, string subGraphKey, Graph<T> subGraph)
		{
			// Each sub-graph key can be registered once; the main key need not name an existing
			// graph yet.
			if(_subGraphKeys.ContainsKey(subGraphKey))
			{
				throw new Exception("A subgraph can be registered only once.");
			}
			
			//a subgraph is not a main graph
			if(_pathIdToWaypointGraph.ContainsKey(subGraphKey)) RemoveWaypointsGraph(subGraphKey);
			
			//we register the subGraph
			_subGraphKeys[subGraphKey] = mainGraphKey;
			_subGraphKeyToGraph[subGraphKey] = subGraph;
			
			//we finally make it possible to merge the subGraph within the main when asked
			if(!_pathIdToSubGraph.ContainsKey(mainGraphKey))
				_pathIdToSubGraph[mainGraphKey] = new List<Graph<T>>();
			_pathIdToSubGraph[mainGraphKey].Add(subGraph);
		}
		
		//#### MAIN GRAPH ####//
		public void MergeSubGraphOf(string graphKey)
		{
			// Sub-graphs stay registered after merging, so each call merges the whole list again;
			// if sub-graphs exist for a key with no main graph, the indexer throws
			// KeyNotFoundException.
			if(_pathIdToSubGraph.ContainsKey(graphKey))
			{
				for(int i = 0 ; i < _pathIdToSubGraph[graphKey].Count ; i++)
				{
					_pathIdToWaypointGraph[graphKey].MergeGraph(_pathIdToSubGraph[graphKey][i], null, null);
				}
			}	
		}



		public bool Contains(string key)
		{
			return _pathIdToWaypointGraph.ContainsKey(key);
		}
		public void RemoveWaypointsGraph(string key)
		{
			if(_pathIdToWaypointGraph.ContainsKey(key))
			{
				_pathIdToWaypointGraph.Remove(key);
				_pathkeys.RemoveAt(_pathkeys.IndexOf(key));
			}
			else
			{
				throw new Exception("This graph does not exist.");
			}
		}
		#endregion

		public void Dispose()
		{
			// Edges are removed from every node of each main graph before it is cleared;
			// sub-graphs are only dropped from the dictionaries.
			if(_navMesh != null) _navMesh.Clear();
			foreach(Graph<T> graph in _pathIdToWaypointGraph.Values)
			{
				foreach(Fentanor.Collections.GraphNode<T> node in graph.Nodes)
					node.RemoveAllEdges();
				graph.Clear();
			}
			_pathIdToWaypointGraph.Clear();
			_pathkeys.Clear();
			_pathIdToSubGraph.Clear();
			_subGraphKeys.Clear();
			_subGraphKeyToGraph.Clear();
			_navMesh = null;
		}
	}
}
