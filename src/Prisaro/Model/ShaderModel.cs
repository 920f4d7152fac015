namespace Prisaro.Model
{
	public static class ShaderModel
	{
		/// <summary>
		/// The texture parameter of the rider's shader.
		/// </summary>
		public static readonly string RIDER_SHADER_PARAM = "_MainTex";
	}
}
