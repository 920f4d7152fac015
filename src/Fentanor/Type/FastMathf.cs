namespace Fentanor.Type
{
    /// <summary>
    /// Cheaper approximations of Mathf functions.
    /// </summary>
    public static class FastMathf
    {
        /// <summary>
        /// Arc cosine in radians within about 0.0001 of the exact value, e.g. Acos(0) is about
        /// pi / 2; the argument is clamped to [-1, 1].
        /// </summary>
        public static float Acos(float x)
        {
            bool negative = x < 0f;
            x = System.Math.Min(1f, System.Math.Abs(x));
            float result = (float)System.Math.Sqrt(1f - x) * (1.5707288f + x * (-0.2121144f + x * (0.0742610f - 0.0187293f * x)));
            return negative ? UnityEngine.Mathf.PI - result : result;
        }
    }
}
