using System.Collections.Generic;
using UnityEngine;
using Fentanor.AI.Core.Msa.Module;

namespace Fentanor.AI.Controller
{
	[System.Serializable]
	public class Waypoint
	{
		/// <summary>
		/// Each entry is one directed edge; mirror points to the reverse edge created on the
		/// target, if any.
		/// </summary>
		[SerializeField]
		/// <summary>
		/// The waypoint linked to this one
		/// </summary>
		public WaypointController waypointController = null;

		/// <summary>
		/// The weight of the edge linked to this waypoint, affects the choice in the graph over the waypoint, higher are more often taken.
		/// </summary>
		[Range(0f, 50f)]
		public float weight = 1f;
		
		/// <summary>
		/// if the waypoints are mirrored, store the edge here.
		/// </summary>
		[HideInInspector]
		public Waypoint mirror = null;

	}

	/// <summary>
	/// This component must be added to every waypoint of the graph, al the
	/// waypoints object in the map.
	/// </summary>
	[AddComponentMenu("Fentanor/Waypoints/WaypointController")]
	public class WaypointController : MonoBehaviour
	{

		/// <summary>
		/// override the controler's behavior when reaching this waypoint (stop the movement by reseting its speed to zero).
		/// </summary>
		public bool breakSmoothness = false;

		/// <summary>
		/// Is this waypoint temporarly desactivated (used when we need to change the structure of the graph at runtime
		/// </summary>
		public bool locked = false;

		/// <summary>
		/// Describe if the current node is a start node ( if the path controller is destroyed only start nodes will
		/// be process as active path.
		/// </summary>
		public bool startNode = false;

		/// <summary>
		/// This name is used as a reference to the waypoint, it is not used for now.
		/// </summary>
		public string tagName = string.Empty;

		/// <summary>
		/// The raw data container ( visual filter data and behavior sub graph are stored here)
		/// </summary>
		public BlackboardRawDataCollection dataContainer = new BlackboardRawDataCollection();

		/// <summary>
		/// The waypoint connections to others, one way.
		/// </summary>
		public List<Waypoint> connexions { get { return connexion; } }

		/// <summary>
		/// The waypoint connections to others, how mirrored data is not saved.
		/// </summary>
		public List<Waypoint> precedents { get { return precedent; } }

		/// <summary>
		/// Used for navigation zone builders.
		/// </summary>
		[HideInInspector]
		public bool overrideSize = false;

		/// <summary>
		/// Used for navigation zone builders.
		/// </summary>
		[HideInInspector]
		public float navZoneSize = 1f;

		/// <summary>
		/// The waypoints linked to this one.
		/// </summary>
		[SerializeField]
		public List<Waypoint> connexion = new List<Waypoint>();
	
		/// <summary>
		/// The waypoints linked to this one without mirrored data.
		/// </summary>
		[HideInInspector]
		public List<Waypoint> precedent = new List<Waypoint>();

		/// <summary>
		/// Clear all edges.
		/// </summary>
		public void ClearConnexion()
		{
			// Goes backwards because RemoveConnexion removes from the list being walked.
			for (int i = connexion.Count - 1; i >= 0; --i)
			{
				RemoveConnexion(connexion[i]);
			}

			// Clearing precedent drops incoming mirrored edges here but leaves their source lists
			// unchanged.
			connexion.Clear ();
			precedent.Clear ();
		}
		
		/// <summary>
		/// Add a connection to an other waypoint.
		/// </summary>
		/// <param name="waypoint"> target </param>
		/// <param name="mirrored"> mirror the edge on the other waypoint </param>
		public void AddConnexion(Waypoint waypoint, bool mirrored)
		{
			connexion.Add (waypoint);

			if (mirrored)
			{
				// The mirror edge points back to this controller, copies the weight, and is kept
				// in the target's precedent list, not in its connexion.
				Waypoint connection = new Waypoint();

				connection.weight = waypoint.weight;
				connection.waypointController = this;
				waypoint.mirror = connection;
				waypoint.waypointController.precedent.Add(connection);
			}
		}

		/// <summary>
		/// Remove an edge ( and the mirrored edge).
		/// </summary>
		/// <param name="waypoint"></param>
		public void RemoveConnexion(Waypoint waypoint)
		{
			connexion.Remove (waypoint);

			// Only the mirror entry is removed from the target; an edge added without mirroring
			// has nothing to undo there.
			if (waypoint.mirror != null)
				waypoint.waypointController.precedent.Remove(waypoint.mirror);
		}

		/// <summary>
		/// Clean the edge if needed, and draw the debug sphere and his edges.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			// Entries whose target object was deleted are pruned while selected in the editor,
			// walking backwards so removals keep indices valid.
			for (int i = connexion.Count - 1; i >= 0; --i)
			{
				if (connexion[i].waypointController == null)
					connexion.RemoveAt(i);
			}

			for (int i = precedent.Count - 1; i >= 0; --i)
			{
				if (precedent[i].waypointController == null)
					precedent.RemoveAt(i);
			}

			DrawWaypoint (!locked ? new Color(0.2f, 0.8f, 0.2f, 0.85f) : new Color(0.8f, 0.8f, 0.2f, 0.85f), false);
		}

		/// <summary>
		/// Draw the debug circle.
		/// </summary>
		private void OnDrawGizmos()
		{
			DrawWaypoint (!locked ? new Color(0.2f, 0.2f, 0.8f, 0.85f) : new Color(0.8f, 0.2f, 0.2f, 0.85f), true);
		}

		/// <summary>
		/// Draw the waypoint.
		/// </summary>
		/// <param name="color"> Waypoint color </param>
		/// <param name="displayArc"> is the wayoint in an arc (first or last) </param>
		private void DrawWaypoint(Color color, bool displayArc)
		{
			List<Vector3> points = new List<Vector3>();

			Gizmos.color = color;

			// Gizmo size follows camera distance, clamped to 1 through 100, so the circle radius
			// ranges from about 0.03 to 3.3.
			float distanceFrom = Mathf.Max(1f, Mathf.Min(Vector3.Distance(Camera.current.transform.position, transform.position), 100f));

			// A step of 0.1 radians gives 63 points; the closing line below joins the last to the
			// first.
			for (float angle = 0; angle < 2*Mathf.PI; angle += 0.1f)
			{
				float x = distanceFrom/30f * Mathf.Cos(angle);
				float z = distanceFrom/30f * Mathf.Sin(angle);
				
				points.Add(new Vector3(transform.position.x + x, transform.position.y, z + transform.position.z));
			}

			for (int i = 0; i < points.Count - 1; ++i)
				Gizmos.DrawLine(points[i], points[i+1]);
			
			if (points.Count > 0)
				Gizmos.DrawLine(points[points.Count - 1], points[0]);

			Gizmos.DrawCube(transform.position, Vector3.one * distanceFrom/40f);

			foreach (Waypoint waypoint in connexion)
			{
				if (waypoint != null && waypoint.waypointController != null)
				{
					if (!locked)
						Gizmos.color = new Color(1f, waypoint.weight/20f, 0f, 1f);
					else
						Gizmos.color = new Color(0f, waypoint.weight/20f, 1f, 1f);

					Gizmos.DrawLine(transform.position, waypoint.waypointController.transform.position);
				}
			}
		}
	}
}
