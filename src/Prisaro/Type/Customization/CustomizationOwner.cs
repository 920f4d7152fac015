namespace Prisaro.Type.Customization
{
	/// <summary>
	/// Who wears a customization: a horse or the rider, by unique id.
	/// </summary>
	public class CustomizationOwner
	{
		public uint uniqueId;
	}
}
