/*
 * Describes one navigation area as a list of points that become a Polygon, plus its links to
 * neighbouring areas. Links are kept on both sides: each area holds AreaConnection entries and a
 * connectedAreas list, and RemoveConnection updates both areas together. ComputePolygon must run
 * before polygon is read, because NavigationMeshController uses it when building the navmesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Fentanor.AI.Core.Msa;
using Fentanor.Collections;
using Fentanor.Type.Shape;

namespace Fentanor.AI.Controller
{
	/*------------------------------------------------------------------------*/
	/* Class
	/*------*/

	[Serializable]
	public class AreaConnection
	{
		public NavigationAreaController connectedArea = null;
		/// <summary>
		/// Arc ids handed to the navmesh edge that is built for this connection.
		/// </summary>
		public int arcIdInput = 0;
		public int arcIdOutput = 0;
	}
	

	[AddComponentMenu("Fentanor/Pathfinding/NavigationAreaController")]
	public class NavigationAreaController : MonoBehaviour
	{
	/*------------------------------------------------------------------------*/
	/* Attributes
	/*-----------*/

		[HideInInspector]
		public List<Vector3> points = new List<Vector3>();

		public List<AreaConnection> connections = new List<AreaConnection>();
		
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public bool forceBorder = false;
		public float visualDistance = 100f;
		
		[HideInInspector]
		public Polygon polygon = null;

		[HideInInspector]
		public List<NavigationAreaController> connectedAreas = new List<NavigationAreaController>();
		
	/*------------------------------------------------------------------------*/
	/* Public Methods
	/*---------------*/

		public void RemoveAllConnections()
		{
			// Walks backwards because RemoveConnection deletes from connections during the loop.
			for(int i = connections.Count-1; i >= 0 ; --i)
				RemoveConnection(connections[i]);
				
			connectedAreas.Clear();
			connections.Clear();
		}

		private void OnDrawGizmos()
		{
			// The icon sits 2 units above the area's middle, and forced-border areas get a
			// separate icon.
			if( !forceBorder )
				Gizmos.DrawIcon(ComputeMiddle() + (Vector3.up * 2f), "../Editor/Gizmos/Area Icon.png", false);
			else
				Gizmos.DrawIcon(ComputeMiddle() + (Vector3.up * 2f), "../Editor/Gizmos/Area Locked Icon.png", false);
		}

		public bool IsConnectedTo(NavigationAreaController ctrl)
		{
			foreach(var connection in connections)
				if( connection.connectedArea == ctrl )
					return true;
					
			return false;
		}

		public void RemoveConnection(AreaConnection connection)
		{
			NavigationAreaController area = connection.connectedArea;
			AreaConnection targetConnection = null;
			// Finds the reverse entry in the other area; if several point back here, the last one
			// is taken.
			foreach(var otherConnection in area.connections)
				if( otherConnection.connectedArea == this )
					targetConnection = otherConnection;
				
			connections.Remove(connection);
			area.connections.Remove(targetConnection);
			
			connectedAreas.Remove(connection.connectedArea);
			connection.connectedArea.connectedAreas.Remove(this);
		}

	/*------------------------------------------------------------------------*/
	/* Public Methods
	/*---------------*/

		public Vector3 ComputeMiddle()
		{
			// Averages the points, so (0,0,0), (2,0,0), (2,0,2) and (0,0,2) give (1,0,1); an empty
			// list returns zero instead of dividing by zero.
			if( points.Count == 0 ) return Vector3.zero;
		
			Vector3 betweenPoints = Vector3.zero;
			
			foreach(var point in points)
				betweenPoints += point;
			
			return betweenPoints / (float) points.Count;
		}

		public void ComputePolygon()
		{
			polygon = new Polygon( points.ToArray() );
			polygon.ComputeNormals();
		}
	}
}
