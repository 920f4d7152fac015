using System.Collections.Generic;
using Ownion.Model;
using Prisaro.Type;
using Prisaro.Type.Enum;
using Signal;

namespace Prisaro.Model
{
	/// <summary>
	/// The item catalogue and how many of each item the player owns, the complete customization
	/// sets, the item packs and the horses sold in the store.
	/// </summary>
	public class InventoryModel : AbstractStateModel
	{
		public Signal<Fentanor.Type.Tuple<uint, SourceType>> itemAdded = new Signal<Fentanor.Type.Tuple<uint, SourceType>>();
		public Signal<uint> itemRemoved = new Signal<uint>();
		public Signal<int> setStarted = new Signal<int>();
		public Signal<int> setDeleted = new Signal<int>();
		public List<int> completeSets = new List<int>();

		public Dictionary<uint, ItemPack> itemPacks = new Dictionary<uint, ItemPack>();
		public Dictionary<uint, BuyableHorse> buyableHorses = new Dictionary<uint, BuyableHorse>();

		private Dictionary<uint, Item> _items = new Dictionary<uint, Item>();
		private Dictionary<uint, int> _quantities = new Dictionary<uint, int>();

		/// <summary>
		/// Puts an item in the catalogue; the player owns none of it yet.
		/// </summary>
		public void SetItemDefinition(Item item)
		{
			_items[item.uniqueId] = item;
		}

		/// <summary>
		/// Adds one copy of an item, then tells where it came from.
		/// </summary>
		public void AddItem(uint id, SourceType source)
		{
			_quantities[id] = GetItemQuantity(id) + 1;
			itemAdded.Execute(new Fentanor.Type.Tuple<uint, SourceType>(id, source));
		}

		/// <summary>
		/// Removes one copy of an owned item; an item not owned stays at 0 and nothing is told.
		/// </summary>
		public void RemoveItem(uint id)
		{
			if (GetItemQuantity(id) == 0)
				return;
			_quantities[id]--;
			itemRemoved.Execute(id);
		}

		public Item GetItemById(uint id)
		{
			return _items[id];
		}

		public int GetItemQuantity(uint id)
		{
			int quantity;
			return _quantities.TryGetValue(id, out quantity) ? quantity : 0;
		}

		public void AddCompleteSet(int setId)
		{
			completeSets.Add(setId);
		}

		public ItemPack GetItemPack(uint id)
		{
			return itemPacks[id];
		}

		public BuyableHorse GetBuyableHorse(uint id)
		{
			return buyableHorses[id];
		}
	}
}
