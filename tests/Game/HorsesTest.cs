/*
 * Starts the main scene, whose server reply fills the horses model, then drives the model with
 * dispatcher events and checks its state and callbacks. One test instead parses a reply directly
 * with HorseParser.
 */
using System.Collections.Generic;
using Json.Parser;
using Ownion.Event;
using Ownion.Model;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Parser;
using Prisaro.Type;
using Xunit;

namespace Tests.Game
{
	public class HorsesTest : GameWorld
	{
		[Fact]
		public void HorsesOfTheServerReplyFillTheModelAtStart()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			Assert.Equal(ModelState.READY, horses.state);
			// Horses 1 to 3 are in the paddock and horse 4 is in the stable; the current horse,
			// Comet, is also the current paddock horse.
			Assert.Equal(new uint[] { 1, 2, 3 }, horses.GetPaddockHorses().ConvertAll(horse => horse.id));
			Assert.Equal(4u, horses.GetStableHorses()[0].id);
			Horse comet = horses.GetCurrentHorse();
			Assert.Equal("Comet", comet.name);
			Assert.Same(comet, horses.GetCurrentPaddockHorse());
			Assert.Equal(5, comet.jump);
			Assert.Equal(0.2f, comet.jumpCompletion, 3);
			Assert.True(horses.GetHorseById(3).isSick);
			Assert.True(horses.GetHorseById(2).isInTraining);
		}

		[Fact]
		public void ABadHorseIsKeptAsNullAndBooleansReadInEveryForm()
		{
			JSON reply = new JSON();
			// The first horse is in the stable and gives sick as the string "1". The second has a
			// non-number id. The third gives stable as the string "false".
			reply.serialized = "{\"horses\":[{\"id\":1,\"skillpoints\":[1,2,3],\"stable\":true,\"sick\":\"1\"},{\"id\":\"two\",\"skillpoints\":[1,2,3]},{\"id\":3,\"skillpoints\":[1,2,3],\"stable\":\"false\"}]}";
			List<Horse> horses = HorseParser.Parse(reply);
			Assert.Equal(3, horses.Count);
			// The bad horse is kept as a null entry, so the list keeps all three positions.
			Assert.Null(horses[1]);
			Assert.False(horses[0].isInPaddock);
			Assert.True(horses[0].isSick);
			Assert.True(horses[2].isInPaddock);
			Assert.False(horses[2].isSick);
		}

		[Fact]
		public void PaddockHorsesFollowEachOtherInALoop()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			List<uint> shown = new List<uint>();
			horses.BindPaddockHorseChangedCallback(horse => shown.Add(horse.id));
			// From the current horse 1, the previous paddock horse wraps around to 3. The next
			// lookup runs after that switch, so from 3 it wraps back to 1.
			main.dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, horses.GetPreviousPaddockHorse().id));
			main.dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, horses.GetNextPaddockHorse().id));
			Assert.Equal(new List<uint> { 3, 1 }, shown);
		}

		[Fact]
		public void AHealedHorseIsShieldedItsAppleUsedAndTheListenersHearIt()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			bool heard = false;
			// The test's own listener on HEAL_HORSE also runs.
			main.dispatcher.BindCallback(HorseEvent.HEAL_HORSE, evt => heard = true);
			main.dispatcher.Dispatch(new MVCEvent<uint>(HorseEvent.HEAL_HORSE, 3));
			Assert.True(heard);
			Assert.False(horses.GetHorseById(3).isSick);
			// Healing horse 3 clears its sickness, sets a shield that ends after now, and leaves
			// one apple in the inventory.
			Assert.True(horses.GetHorseById(3).sicknessShield > Timestamp.now);
			Assert.Equal(1, Model<InventoryModel>().GetItemQuantity(SicknessModel.APPLE_ID));
		}

		[Fact]
		public void StableSwitchSwapsTheHorsesThenTellsTheStableChanged()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			bool updated = false;
			// The callback reads horse 4's place when the signal fires, so a true value shows the
			// swap was done before the signal.
			horses.stableUpdated.Bind(value => updated = horses.GetHorseById(4).isInPaddock);
			// Horses 4 and 1 trade places, and 4 becomes the current horse.
			main.dispatcher.Dispatch(new StableEvent(StableEvent.SWITCH_STABLE_HORSES, new List<uint> { 4, 1 }, 4));
			Assert.True(updated);
			Assert.False(horses.GetHorseById(1).isInPaddock);
			Assert.Equal(4u, horses.currentHorseId);
		}
	}
}
