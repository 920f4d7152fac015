/*
 * Describes a group of nodes with a title, comments, rectangle and lists of input and output
 * pairs, and hands out group ids from the shared nextGroupId counter.
 */
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;

namespace Fentanor.NodalEditor
{
	public class NodableContainer
	{
		public static int nextGroupId = 0;

		private string _title = "";
		private string _comments = "";
		private Rect _rect = new Rect(0f, 0f, 150f, 100f);

		private int _groupId = -1;

		private List<Tuple<int, int>> _inputs = new List<Tuple<int, int>>();
		private List<Tuple<int, int>> _outputs = new List<Tuple<int, int>>();

		/// <summary>
		/// Increments before returning, so with nextGroupId 3 it returns 4 and leaves the counter
		/// at 4.
		/// </summary>
		public static int GetNextGroupId() { nextGroupId++; return nextGroupId; }

		public NodableContainer(string title, int groupId) 
		{ 
			_groupId = groupId;
			_title = title;

			// Keeps later ids past this one: groupId 5 with nextGroupId 2 raises it to 6, while a
			// smaller id leaves it unchanged.
			nextGroupId = Mathf.Max(_groupId + 1, nextGroupId);
		}

		public NodableContainer(int groupId) 
		{ 
			_groupId = groupId;
			_title = "Group [" + _groupId + "]"; 
			
			nextGroupId = Mathf.Max(_groupId + 1, nextGroupId);
		}

		public NodableContainer() 
		{ 
			// Takes the current counter value, then advances it.
			_groupId = nextGroupId;
			_title = "Group [" + _groupId + "]";

			nextGroupId++;
		}

		public int groupId{ get{ return _groupId; } set{ _groupId = value; } }
		public Rect rect{ get{ return _rect; } set{ _rect = value; } }
		public string title{ get{ return _title; } set{ _title = value; } }
		public List<Tuple<int, int>> inputs{ get{ return _inputs; } }
		public List<Tuple<int, int>> outputs{ get{ return _outputs; } }
		public string comments{ get{ return _comments; } set{ _comments = value; } }
	}
}
