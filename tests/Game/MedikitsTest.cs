/*
 * Adds medikit items 2 and 3 to the inventory and watches the user's sickness shield as frames
 * run, with the sickness model's state able to hold use back.
 */
using Ownion.Model;
using Prisaro.Model;
using Prisaro.Type;
using Prisaro.Type.Enum;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class MedikitsTest : GameWorld
	{
		[Fact]
		public void AddedMedikitsAreUsedOneAFrame()
		{
			StartMain();
			InventoryModel inventory = Model<InventoryModel>();
			UserModel user = Model<UserModel>();
			inventory.AddItem(2, SourceType.ADD_ITEM);
			inventory.AddItem(3, SourceType.ADD_ITEM);
			inventory.AddItem(SicknessModel.APPLE_ID, SourceType.ADD_ITEM);
			PlayerLoop.RunFrame();
			// After one frame only item 2 has been used.
			Assert.Equal(0, inventory.GetItemQuantity(2));
			Assert.Equal(1, inventory.GetItemQuantity(3));
			// The shield ends about one MEDIKIT_SHIELD_DURATION from now, with 5 allowed for the
			// time that has passed.
			Assert.InRange(user.sicknessShield - Timestamp.now, SicknessModel.MEDIKIT_SHIELD_DURATION - 5, SicknessModel.MEDIKIT_SHIELD_DURATION);
			PlayerLoop.RunFrames(2);
			Assert.Equal(0, inventory.GetItemQuantity(3));
			Assert.Equal(3, inventory.GetItemQuantity(SicknessModel.APPLE_ID));
			// The second kit adds its duration on top of the first, giving twice the duration.
			Assert.InRange(user.sicknessShield - Timestamp.now, 2 * SicknessModel.MEDIKIT_SHIELD_DURATION - 5, 2 * SicknessModel.MEDIKIT_SHIELD_DURATION);
		}

		[Fact]
		public void AMedikitWaitsWhileSicknessIsBusy()
		{
			StartMain();
			InventoryModel inventory = Model<InventoryModel>();
			SicknessModel sickness = Model<SicknessModel>();
			// While sickness is not READY, a medikit stays unused however many frames run; once it
			// is back to READY, one frame uses it.
			sickness.state = ModelState.INITALIZE;
			inventory.AddItem(2, SourceType.ADD_ITEM);
			PlayerLoop.RunFrames(3);
			Assert.Equal(1, inventory.GetItemQuantity(2));
			sickness.state = ModelState.READY;
			PlayerLoop.RunFrame();
			Assert.Equal(0, inventory.GetItemQuantity(2));
		}
	}
}
