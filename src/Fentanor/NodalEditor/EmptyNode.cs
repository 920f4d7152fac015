/*
 * Provides a node target that ignores every value given to its setters; Create wraps a new
 * instance in a Nodable as its decorated target, marked with type 1.
 */
using UnityEngine;

namespace Fentanor.NodalEditor
{
	public class EmptyNode : INodableTarget
	{
		int _type = 0;

		public int type { get{ return _type; } set{ _type = value; } }

		public void SetInt(int entryId, int value) {}
		public void SetFloat(int entryId, float value) {}
		public void SetVector3(int entryId, Vector3 value) {}
		public void SetString(int entryId, string value) {}
		public void SetColor(int entryId, Color value) {}

		public static Nodable Create()
		{
			EmptyNode rawData = new EmptyNode();
			Nodable nodable = new Nodable();

			nodable.decorated = rawData;
			rawData.type = 1;

			return nodable;
		}
	};
}
