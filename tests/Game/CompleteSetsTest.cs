/*
 * Listens to the inventory's set-started and set-deleted signals while items 10 to 13, which form
 * set 1, are added and removed. xUnit builds a new test object, and so a new _heard list, for each
 * test.
 */
using System.Collections.Generic;
using Prisaro.Model;
using Prisaro.Type.Enum;
using Xunit;

namespace Tests.Game
{
	public class CompleteSetsTest : GameWorld
	{
		private static readonly uint[] EXPLORER_SET = { 10, 11, 12, 13 };

		private List<string> _heard = new List<string>();

		private InventoryModel StartInventory()
		{
			StartMain();
			InventoryModel inventory = Model<InventoryModel>();
			inventory.setStarted.Bind(set => _heard.Add("started " + set));
			inventory.setDeleted.Bind(set => _heard.Add("deleted " + set));
			return inventory;
		}

		[Fact]
		public void ASetStartsWithItsFirstItemAndCompletesWithItsLast()
		{
			InventoryModel inventory = StartInventory();
			inventory.AddItem(10, SourceType.ADD_ITEM);
			inventory.AddItem(11, SourceType.ADD_ITEM);
			inventory.AddItem(12, SourceType.ADD_ITEM);
			Assert.DoesNotContain(1, inventory.completeSets);
			inventory.AddItem(13, SourceType.ADD_ITEM);
			// The four adds produce a single started signal and nothing else, and set 1 joins
			// completeSets only once item 13 is in.
			Assert.Equal(new List<string> { "started 1" }, _heard);
			Assert.Equal(new List<int> { 1 }, inventory.completeSets);
		}

		[Fact]
		public void ASetIsDeletedOnlyWhenItsLastItemGoes()
		{
			InventoryModel inventory = StartInventory();
			foreach (uint id in EXPLORER_SET)
				inventory.AddItem(id, SourceType.ADD_ITEM);
			// Clearing after the adds leaves only what the removals cause.
			_heard.Clear();
			foreach (uint id in EXPLORER_SET)
			{
				// Nothing is heard before any removal, so the deleted signal comes only after the
				// fourth.
				Assert.Empty(_heard);
				inventory.RemoveItem(id);
			}
			Assert.Equal(new List<string> { "deleted 1" }, _heard);
		}

		[Fact]
		public void ItemsSetByTheInventoryReplyStartNoSet()
		{
			InventoryModel inventory = StartInventory();
			// Items added with SET_ITEM start no set and complete none.
			inventory.AddItem(21, SourceType.SET_ITEM);
			inventory.AddItem(10, SourceType.SET_ITEM);
			Assert.Empty(_heard);
			Assert.Empty(inventory.completeSets);
		}
	}
}
