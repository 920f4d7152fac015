namespace Prisaro.Model
{
	public static class CompositingModel
	{
		/// <summary>
		/// Width and height of the rider's composited texture; the item textures have this size.
		/// </summary>
		public static readonly int COMPOSITED_RIDER_TEXTURE_RESOLUTION = 256;
	}
}
