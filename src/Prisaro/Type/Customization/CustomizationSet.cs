using System.Collections.Generic;

namespace Prisaro.Type.Customization
{
	/// <summary>
	/// The items that together make a customization set.
	/// </summary>
	public class CustomizationSet
	{
		public List<uint> itemIds = new List<uint>();
	}
}
