using System.Collections.Generic;

namespace Prisaro.Type
{
	/// <summary>
	/// What a pack gives: currencies, perhaps a horse, and items with their effect (item id, effect).
	/// </summary>
	public class ItemPack
	{
		public uint id;
		public int softCurrency;
		public int hardCurrency;
		public IdWrapper horseIdWrapper = new IdWrapper();
		public List<Fentanor.Type.Tuple<uint, uint>> itemIds = new List<Fentanor.Type.Tuple<uint, uint>>();
	}

	/// <summary>
	/// An id that may be absent.
	/// </summary>
	public class IdWrapper
	{
		public bool isValid;
		public uint id;
	}
}
