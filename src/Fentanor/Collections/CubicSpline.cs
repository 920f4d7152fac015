namespace Fentanor.Collections
{
	/// <summary>
	/// One piece of a cubic spline: a + b dx + c dx² + d dx³ with dx = x - x0.
	/// </summary>
	public class CubicSpline
	{
		private float _a, _b, _c, _d, _x0;

		public CubicSpline(float a, float b, float c, float d, float x0)
		{
			_a = a;
			_b = b;
			_c = c;
			_d = d;
			_x0 = x0;
		}

		public float Evaluate(float x)
		{
			float dx = x - _x0;
			return _a + dx * (_b + dx * (_c + dx * _d));
		}
	}
}
