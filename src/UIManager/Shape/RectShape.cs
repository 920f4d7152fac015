using UnityEngine;

namespace UIManager.Shape
{
	/// <summary>
	/// A rectangle of the screen, given in pixels or in fractions of the screen and then scaled.
	/// </summary>
	public class RectShape
	{
		private Rect _rect;

		public RectShape(Rect rect)
		{
			_rect = rect;
		}

		public Rect rect { get { return _rect; } }

		/// <summary>
		/// Multiplies the position and size by the given width and height.
		/// </summary>
		public void Scale(float width, float height)
		{
			_rect = new Rect(_rect.x * width, _rect.y * height, _rect.width * width, _rect.height * height);
		}

		public bool Contains(Vector2 point)
		{
			return _rect.Contains(point);
		}
	}
}
