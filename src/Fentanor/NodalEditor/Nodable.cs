/*
 * Holds a node's editor data: its rectangle (100 by 100 at the origin by default), comments, the
 * container it belongs to, and the target it wraps as decorated.
 */
using UnityEngine;

namespace Fentanor.NodalEditor
{
	public class Nodable
	{
		private Rect _rect = new Rect(0f, 0f, 100f, 100f);
		private NodableContainer _container = null;
		private INodableTarget _decorated = null;
		private string _comments = null;

		public string comments { get{ return _comments; } set{ _comments = value; } }
		public NodableContainer container { get{ return _container; } set{ _container = value; } }
		public Rect rect { get{ return _rect; } set{ _rect = value; } }
		public INodableTarget decorated { get { return _decorated; } set { _decorated = value; } }
	};
}
