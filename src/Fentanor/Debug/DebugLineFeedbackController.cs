/*
 * Keeps a table of debug lines keyed by id and redraws them every frame through
 * UnityEngine.Debug.DrawLine; static calls reach the instance that ran Start last, and are ignored
 * before any has.
 */
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;

namespace Fentanor.Debug
{
	public class DebugLineFeedbackController : MonoBehaviour
	{
		private static DebugLineFeedbackController _instance = null;

		private Dictionary<int, Tuple<Vector3, Vector3, Color>> _lines = new Dictionary<int, Tuple<Vector3, Vector3, Color>>();

		private static int _lineId = 0;

		public void Start()
		{
			_instance = this;
		}

		public void Update()
		{
			foreach (Tuple<Vector3, Vector3, Color> line in _lines.Values)
				UnityEngine.Debug.DrawLine(line.v0, line.v1, line.v2);
		}

		public static void DrawLine(int lineId, Vector3 p1, Vector3 p2, Color color)
		{
			if (_instance != null)
			{
				// Drawing with an existing id replaces that line.
				_instance._lines[lineId] = new Tuple<Vector3, Vector3, Color>(p1, p2, color);
			}
		}
		
		public static int GetLineId()
		{
			// Post-increment, so calls return 0, then 1, then 2.
			return _lineId++;
		}

		public static void ClearLine()
		{
			if (_instance != null)
			{
				_instance._lines.Clear();
			}
		}
	}
}
