using System.Collections.Generic;
using UnityEngine;

namespace Fentanor.Collections
{
	/// <summary>
	/// Axis-aligned boxes stored by key, each with a bit mask; a query returns the keys whose box
	/// touches the query box and whose mask shares a bit with the query mask. The boxes are kept in
	/// a dictionary and queries scan them, so the tree size and looseness are accepted but not
	/// needed.
	/// </summary>
	public class BoundsOctree<T>
	{
		private Dictionary<T, Bounds> _keyToBounds = new Dictionary<T, Bounds>();
		private Dictionary<T, uint> _keyToMask = new Dictionary<T, uint>();

		public BoundsOctree(float initialSize, Vector3 initialPosition, float minNodeSize, float looseness)
		{
		}

		/// <summary>
		/// Adding a key again replaces its box and mask.
		/// </summary>
		public void Add(T key, Bounds bounds, uint mask)
		{
			_keyToBounds[key] = bounds;
			_keyToMask[key] = mask;
		}

		public bool Remove(T key)
		{
			_keyToMask.Remove(key);
			return _keyToBounds.Remove(key);
		}

		public bool ElementExist(T key)
		{
			return _keyToBounds.ContainsKey(key);
		}

		public Vector3 GetCenter(T key)
		{
			return _keyToBounds[key].center;
		}

		public List<T> GetColliding(Bounds bounds, uint mask)
		{
			List<T> result = new List<T>();
			foreach (KeyValuePair<T, Bounds> entry in _keyToBounds)
				if ((_keyToMask[entry.Key] & mask) != 0 && entry.Value.Intersects(bounds))
					result.Add(entry.Key);
			return result;
		}
	}
}
