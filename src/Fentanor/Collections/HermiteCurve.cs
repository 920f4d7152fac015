namespace Fentanor.Collections
{
	/// <summary>
	/// Planar curve from (x0, y0) to (x1, y1), s from 0 to 1. It leaves the start toward the
	/// control point (cx, cy) and comes into the end from it, like a quadratic Bezier curve,
	/// written with the Hermite basis.
	/// </summary>
	public class HermiteCurve
	{
		private float _x0, _y0, _x1, _y1, _cx, _cy;

		public HermiteCurve(float x0, float y0, float x1, float y1, float cx, float cy)
		{
			Set(x0, y0, x1, y1, cx, cy);
		}

		public void Set(float x0, float y0, float x1, float y1, float cx, float cy)
		{
			_x0 = x0; _y0 = y0;
			_x1 = x1; _y1 = y1;
			_cx = cx; _cy = cy;
		}

		public float GetX(float s)
		{
			return At(s, _x0, _x1, _cx);
		}

		public float GetY(float s)
		{
			return At(s, _y0, _y1, _cy);
		}

		/// <summary>
		/// Start tangent 2 (c - p0), end tangent 2 (p1 - c).
		/// </summary>
		private static float At(float s, float p0, float p1, float c)
		{
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * p0 + (s3 - 2f * s2 + s) * 2f * (c - p0)
				+ (-2f * s3 + 3f * s2) * p1 + (s3 - s2) * 2f * (p1 - c);
		}
	}
}
