/*
 * Tests for the naming popup that appears after a horse is added through HorsesModel.AddHorse.
 * Each test builds the main scene, adds the horse, and drives the popup with Play input lines. The
 * tests then check where the horse ended up, which horse is current and which application state
 * followed. A shared helper confirms that, once the horse is settled, a later stable switch leaves
 * an open popup and the current paddock horse unchanged.
 */
using System.Collections.Generic;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Type;
using UnityEngine.UI;
using Xunit;

namespace Tests.GameUi
{
	public class NamingTest : UiWorld
	{
		/// <summary>
		/// Adds a new horse to HorsesModel and runs one frame so the naming popup has time to
		/// appear. The stable flag goes to the constructor and defaults to true.
		/// </summary>
		Horse Obtain(bool stable = true)
		{
			// The other tests expect this horse to become current under id 9.
			Horse horse = new Horse(9, "", new[] { 10, 10, 10 }, stable, 0, 0, 0, false, 0, 0, 0, 1, false, 0);
			Model<HorsesModel>().AddHorse(horse);
			Play("frames 1");
			return horse;
		}

		[Fact]
		public void ANewHorseIsNamedAndRiddenInPlaceOfTheCurrentOne()
		{
			StartMain();
			Horse horse = Obtain();
			Assert.False(Widget<Button>("RideButton").interactable);
			// The extra spaces around the name are left out of the stored name, which must be
			// exactly "Blaze".
			Play("type HorseNameField  Blaze ", "tap RideButton");
			HorsesModel horses = Model<HorsesModel>();
			Assert.Equal("Blaze", horse.name);
			Assert.True(horse.isInPaddock);
			// Horse 1, the current paddock horse before the ride, leaves the paddock so the new
			// horse can take its place.
			Assert.False(horses.GetHorseById(1).isInPaddock);
			Assert.Equal(9u, horses.currentHorseId);
			Assert.Same(horse, horses.GetCurrentPaddockHorse());
			Assert.Equal(ApplicationState.IN_GAME, Model<ApplicationModel>().applicationState);
			// Text returns null for a hidden object, so this checks that the popup has closed.
			Assert.Null(Text("HorseNameField"));
		}

		[Fact]
		public void ABlankNameKeepsRideAndCustomizeOffAndClosingChangesNothing()
		{
			StartMain();
			Horse horse = Obtain();
			Play("type HorseNameField Blaze");
			// The name is set straight on the field after a valid name was typed, so both buttons
			// must turn off again for whitespace alone.
			Widget<InputField>("HorseNameField").text = "   ";
			Assert.False(Widget<Button>("RideButton").interactable);
			Assert.False(Widget<Button>("CustomizeButton").interactable);
			Play("tap ChangeHorseNameCloseButton");
			Assert.Null(UnityEngine.GameObject.Find("ChangeHorseNamePopup"));
			// Closing without a name keeps the horse out of the paddock, and the game stays in
			// PADDOCK.
			Assert.False(horse.isInPaddock);
			Assert.Equal(ApplicationState.PADDOCK, Model<ApplicationModel>().applicationState);
		}

		[Fact]
		public void CustomizeSwapsTheWeakestHealthyPaddockHorseAndOpensTheStore()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			// Horse 2 is made free of training and current, which makes it a horse the swap could
			// pick.
			horses.GetHorseById(2).isInTraining = false;
			horses.currentHorseId = 2;
			Horse horse = Obtain();
			Play("type HorseNameField Blaze", "tap CustomizeButton");
			Assert.True(horse.isInPaddock);
			// Horse 1 is swapped out while horse 2, the current one, stays in the paddock and
			// stays current.
			Assert.False(horses.GetHorseById(1).isInPaddock);
			Assert.True(horses.GetHorseById(2).isInPaddock);
			Assert.Equal(2u, horses.currentHorseId);
			Assert.Equal(ApplicationState.STORE, Model<ApplicationModel>().applicationState);
		}

		[Fact]
		public void CustomizeWhenEveryHealthyPaddockHorseTrainsSwapsTheCurrentHorse()
		{
			StartMain();
			HorsesModel horses = Model<HorsesModel>();
			// With horse 1 also in training, no other paddock horse can be swapped, so the current
			// horse is replaced and the new horse becomes current.
			horses.GetHorseById(1).isInTraining = true;
			Horse horse = Obtain();
			Play("type HorseNameField Blaze", "tap CustomizeButton");
			Assert.True(horse.isInPaddock);
			Assert.Equal(3, horses.GetPaddockHorses().Count);
			Assert.Equal(9u, horses.currentHorseId);
		}

		/// <summary>
		/// Opens the leave-activity popup, then dispatches a stable switch of horses 4 and 3. It
		/// checks that the popup's title is still shown and that horse 1 is still the current
		/// paddock horse.
		/// </summary>
		void UpdateStableUnderAPopup()
		{
			Play("tap CancelActivityButton");
			main.dispatcher.Dispatch(new StableEvent(StableEvent.SWITCH_STABLE_HORSES, new List<uint> { 4, 3 }));
			Assert.Equal("LEAVE THE CHALLENGE?", Text("Title"));
			Assert.Equal(1u, Model<HorsesModel>().GetCurrentPaddockHorse().id);
		}

		[Fact]
		public void AHorseRiddenFromThePaddockIsNoLongerPending()
		{
			StartMain();
			// Passes false for the stable flag instead of the default true.
			Obtain(false);
			Play("type HorseNameField Blaze", "tap RideButton");
			UpdateStableUnderAPopup();
		}

		[Fact]
		public void AHorseLeftUnnamedIsNoLongerPending()
		{
			StartMain();
			Obtain();
			Play("tap ChangeHorseNameCloseButton");
			UpdateStableUnderAPopup();
		}

		[Fact]
		public void WhenEveryPaddockHorseIsSickTheNewHorseWaitsBehindAnInformativePopup()
		{
			StartMain();
			// Every paddock horse is made sick before the new horse arrives.
			foreach (Horse paddockHorse in Model<HorsesModel>().GetPaddockHorses()) paddockHorse.isSick = true;
			Horse horse = Obtain();
			// Instead of the naming popup, an informative popup is shown with the title and
			// content below.
			Assert.Null(UnityEngine.GameObject.Find("ChangeHorseNamePopup"));
			Assert.Equal("ALL YOUR PADDOCK HORSES ARE SICK", Text("Title"));
			Assert.Equal("Heal a paddock horse to make room for your new horse.", Text("Content"));
			Play("tap InformativeOkButton");
			Assert.Null(Text("Content"));
			// Dismissing the informative popup leaves the new horse outside the paddock.
			Assert.False(horse.isInPaddock);
			UpdateStableUnderAPopup();
		}
	}
}
