using UnityEngine;
using Signal;
using UIManager.Shape;

namespace UIManager.InputSystem
{
	/// <summary>
	/// A part of the screen that hears the fingers pressed in it: where it was pressed, where the
	/// finger moved, and whether it was released inside the zone.
	/// </summary>
	public class InputZone
	{
		private Signal<Vector2> _inputPressed = new Signal<Vector2>();
		private Signal<Vector2> _inputMoved = new Signal<Vector2>();
		private Signal<bool> _inputReleased = new Signal<bool>();

		public int id;
		public RectShape shape;
		/// <summary>
		/// Zones of higher priority hear a finger first.
		/// </summary>
		public int priority;
		/// <summary>
		/// A blocking zone keeps the fingers it hears from the zones below it.
		/// </summary>
		public bool blocking;
		public bool enabled = true;

		public Signal<Vector2> inputPressed { get { return _inputPressed; } }
		public Signal<Vector2> inputMoved { get { return _inputMoved; } }
		public Signal<bool> inputReleased { get { return _inputReleased; } }

		public InputZone(int id, RectShape shape, int priority, bool blocking)
		{
			this.id = id;
			this.shape = shape;
			this.priority = priority;
			this.blocking = blocking;
		}
	}
}
