/*
 * Hands touches to input zones by finger id. When a touch begins, Press takes the enabled zones
 * that contain it, in priority order, stopping after the first blocking one, and keeps that list
 * for the finger. Moves and the release then go only to those zones, if they are still enabled,
 * wherever the finger is; the release also tells each zone whether the finger ended inside it.
 */
using System.Collections.Generic;
using UnityEngine;
using UIManager.Shape;

namespace UIManager.InputSystem
{
	/// <summary>
	/// Hands the device's touches to the input zones: a finger pressed inside enabled zones is
	/// followed by them until it is released.
	/// </summary>
	public class InputEngine : MonoBehaviour
	{
		public static InputEngine instance { get; private set; }

		private List<InputZone> _zones = new List<InputZone>();
		private Dictionary<int, List<InputZone>> _fingers = new Dictionary<int, List<InputZone>>();

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// Registers a zone; zones of equal priority hear a finger in the order they were registered.
		/// </summary>
		public InputZone RegisterInputZone(int id, RectShape shape, int priority, bool blocking, int layer)
		{
			InputZone zone = new InputZone(id, shape, priority, blocking);
			int i = 0;
			// Skipping every zone of equal or higher priority keeps _zones sorted from high to
			// low, with a new zone placed after its equals: priorities 5, 3 plus a new 3 give 5,
			// 3, new 3.
			while (i < _zones.Count && _zones[i].priority >= priority)
				i++;
			_zones.Insert(i, zone);
			return zone;
		}

		public void EnableInputZone(int id)
		{
			SetEnabled(id, true);
		}

		public void DisableInputZone(int id)
		{
			SetEnabled(id, false);
		}

		private void SetEnabled(int id, bool enabled)
		{
			for (int i = 0; i < _zones.Count; i++)
				if (_zones[i].id == id)
					_zones[i].enabled = enabled;
		}

		private void Update()
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
					Press(touch);
				else if (_fingers.TryGetValue(touch.fingerId, out List<InputZone> zones))
				{
					if (touch.phase == TouchPhase.Moved)
					{
						foreach (InputZone zone in zones)
							if (zone.enabled)
								zone.inputMoved.Execute(touch.position);
					}
					else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						// The finger is dropped before the callbacks run, so they already see it
						// as released.
						_fingers.Remove(touch.fingerId);
						foreach (InputZone zone in zones)
							if (zone.enabled)
								zone.inputReleased.Execute(zone.shape.Contains(touch.position));
					}
				}
			}
		}

		private void Press(Touch touch)
		{
			List<InputZone> zones = new List<InputZone>();
			foreach (InputZone zone in _zones.ToArray())
			{
				if (!zone.enabled || !zone.shape.Contains(touch.position))
					continue;
				zones.Add(zone);
				if (zone.blocking)
					break;
			}
			// A new press on a finger id replaces its old list.
			_fingers[touch.fingerId] = zones;
			foreach (InputZone zone in zones)
				zone.inputPressed.Execute(touch.position);
		}
	}
}
