/*
 * Buffers colored line segments passed to AddLine and redraws them every frame with
 * Debug.DrawLine; start and numLine choose which index window is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

using Fentanor.Type;

namespace Fentanor.AI.Controller
{
	public class DebugLineRenderer : MonoBehaviour
	{
		public void Start()
		{
			instance = this;
		}
		
		public void AddLine( Vector3 from, Vector3 to, Color c )
		{
			_from.Add( from );
			_to.Add( to );
			_colors.Add( c );
		}
		
		public void Update()
		{
			// The first Update fixes numLine to the count buffered so far, so lines added later
			// stay hidden unless numLine is raised.
			if( numLine == -1 )
				numLine = _from.Count;
			
			for( int i = start; i < _from.Count && i < numLine; ++i )
			{
				UnityEngine.Debug.DrawLine( _from[i], _to[i], _colors[i] );
			}
		}
		
		public int numLine = -1;
		public int start = 0;
		public static DebugLineRenderer instance = null;
		
		private List< Vector3 > _from = new List< Vector3 >();
		private List< Vector3 > _to = new List< Vector3 >();
		private List< Color > _colors = new List< Color >();
	}
}
