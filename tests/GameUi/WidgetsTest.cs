/*
 * Tests for the paddock widgets of the main scene: horse stats, confidence stars, training and
 * sickness feedback, apples and shields, the shop buttons, and the settings sliders and
 * notification toggle. Most tests change the paddock horse or a model and then read the text and
 * images the widgets show. Several tests also check that a widget reacts, or stops reacting, after
 * its object is destroyed or the scene is rebuilt.
 */
using Ownion.Event;
using Player.Scenes;
using Prisaro.Event;
using Prisaro.Mediator;
using Prisaro.Model;
using Prisaro.Service;
using Prisaro.Type;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.GameUi
{
	public class WidgetsTest : UiWorld
	{
		/// <summary>
		/// True when an active object with this name exists.
		/// </summary>
		bool Shown(string name)
		{
			return GameObject.Find(name) != null;
		}

		[Fact]
		public void HorseWidgetsFollowThePaddockHorse()
		{
			StartMain();
			// The jump value is shown with two digits, next to its maximum and its label.
			Assert.Equal(new[] { "05", "/10", "Jump" }, new[] { Text("JumpStatValue"), Text("JumpStatMax"), Text("JumpStatName") });
			// The fill amount is compared to three decimal places.
			Assert.Equal(0.2f, Widget<Image>("JumpStat_statProgressValueImage").fillAmount, 3);
			Assert.Equal("confidence 2/5", Text("Confidence2"));
			Assert.Equal(Color.white, Widget<Image>("ConfidenceStar1").color);
			Assert.NotEqual(Color.white, Widget<Image>("ConfidenceStar2").color);
			Assert.False(Shown("TrainingFeedback") || Shown("SicknessFeedback"));

			// The next horse is in training, so the training feedback appears along with its jump
			// value.
			Play("tap NextHorseButton");
			Assert.True(Shown("TrainingFeedback"));
			Assert.Equal("12", Text("JumpStatValue"));
			Play("tap NextHorseButton");
			Assert.True(Shown("SicknessFeedback"));
			Assert.False(Shown("TrainingFeedback"));
			// The horse after that is sick, so the stat bar is emptied and the sickness image is
			// turned on.
			Assert.Equal(0f, Widget<Image>("JumpStat_statProgressValueImage").fillAmount);
			Assert.True(Widget<Image>("JumpStat_skicknessImage").enabled);
			// Raising the confidence event directly shows the matching star text and hides the
			// others.
			Model<HorsesModel>().GetCurrentPaddockHorse().confidenceChanged.Execute(3);
			Assert.Equal("confidence 3/5", Text("Confidence3"));
			Assert.Null(Text("Confidence1"));
		}

		[Fact]
		public void DestroyedHorseWidgetsNoLongerFollowThePaddockHorse()
		{
			StartMain();
			Play("tap NextHorseButton");
			GameObject training = GameObject.Find("TrainingFeedback");
			Text jump = Widget<Text>("JumpStatValue");
			// The widgets are destroyed while the test still holds references to the feedback
			// object and to the jump text.
			Object.Destroy(GameObject.Find("TrainingIcon"));
			Object.Destroy(GameObject.Find("JumpStat"));
			// Unity destroys objects at the end of a frame, so one frame runs before the switch.
			Play("frames 1", "tap NextHorseButton");
			Assert.True(training.activeSelf);
			// The destroyed widgets no longer update: the feedback stays active and the value
			// stays "12" even though the next horse is sick.
			Assert.Equal("12", jump.text);
		}

		[Fact]
		public void APreviewWidgetKeepsTheProgressAndFillsThePreviewToTheNextLevel()
		{
			// The scene is built without running frames, so the private flags can be set before
			// the widget starts.
			main = MainScene.Build();
			Scene.Set(Widget<HorseTrainingStatMediator>("JumpStat"), "_useSelectedTraining", true);
			Scene.Set(Widget<HorseTrainingStatMediator>("JumpStat"), "_isTrainingPreview", true);
			PlayerLoop.RunFrames(5);
			main.dispatcher.Dispatch(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.TRAINING_LEVEL_CHOICE));
			// In preview mode the value shown is one above the plain widget's "05". The progress
			// fill is kept, and the preview image is filled completely.
			Assert.Equal("06", Text("JumpStatValue"));
			Assert.Equal(0.2f, Widget<Image>("JumpStat_statProgressValueImage").fillAmount, 3);
			Assert.Equal(1f, Widget<Image>("JumpStat_statTrainingPreviewImage").fillAmount);
		}

		[Fact]
		public void AnAppleHealsTheSickHorseAndStartsItsShield()
		{
			StartMain();
			Assert.Equal("2", Text("AppleCount"));
			Play("tap AppleButton");
			// The current horse is healthy, so tapping the apple uses none.
			Assert.Equal("2", Text("AppleCount"));
			// Horse 3, the previous horse, is sick. Feeding it uses one apple, heals it and starts
			// a one-hour shield.
			Play("tap PreviousHorseButton", "tap AppleButton");
			Assert.Equal("1", Text("AppleCount"));
			Assert.False(Model<HorsesModel>().GetHorseById(3).isSick);
			Assert.Null(Text("Sick"));
			Assert.Equal("01:00:00", Text("AppleShieldTime"));
			Play("frames 61");
			// After 61 frames, just over a second, the shield shows 59:59, with no hours field
			// once it is below an hour.
			Assert.Equal("59:59", Text("AppleShieldTime"));
			Play("frames 540", "tap NextHorseButton", "tap PreviousHorseButton");
			// 601 frames in total are about 10 s. The shield showing 59:50 after switching away
			// and back means it keeps counting while the horse is not shown.
			Assert.Equal("59:50", Text("AppleShieldTime"));
		}

		[Fact]
		public void WithoutApplesTheButtonIsOffAndTheMedikitShieldCountsDown()
		{
			StartMain();
			InventoryModel inventory = Model<InventoryModel>();
			// Both starting apples are removed, which sets the count to zero and turns the button
			// off.
			inventory.RemoveItem(SicknessModel.APPLE_ID);
			inventory.RemoveItem(SicknessModel.APPLE_ID);
			Assert.Equal("0", Text("AppleCount"));
			Assert.False(Widget<Button>("AppleButton").interactable);

			Assert.Equal("", Text("MedikitShieldTime"));
			Assert.Equal(Color.gray, Widget<Image>("MedikitImage").color);
			// A 90 s shield is set, and re-entering PADDOCK makes the widget read it. The widget
			// then shows 00:01:30 with the image turned white.
			Model<UserModel>().sicknessShield = Timestamp.now + 90;
			main.dispatcher.Dispatch(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.PADDOCK));
			Assert.Equal("00:01:30", Text("MedikitShieldTime"));
			Assert.Equal(Color.white, Widget<Image>("MedikitImage").color);
			Play("frames 61");
			Assert.Equal("00:01:29", Text("MedikitShieldTime"));
		}

		[Fact]
		public void TheShopButtonsLeaveThePaddockForTheStoreOnce()
		{
			StartMain();
			int changes = 0;
			Model<ApplicationModel>().applicationStateChanged.Bind(state => changes++);
			// A second tap on the same shop button causes no second state change.
			Play("tap AppleShopButton", "tap AppleShopButton");
			Assert.Equal(ApplicationState.STORE, Model<ApplicationModel>().applicationState);
			Assert.Equal(1, changes);
			main.dispatcher.Dispatch(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.PADDOCK));
			Play("tap MedikitShopButton");
			Assert.Equal(ApplicationState.STORE, Model<ApplicationModel>().applicationState);
		}

		[Fact]
		public void TheVolumeIsHeardAndSavedAndTheNotificationButtonToggles()
		{
			StartMain();
			// The slider sets the music service's volume and saves it to the preferences. The
			// effects slider stays at 1.
			Play("slide MusicSlider 0.25");
			Assert.Equal(0.25f, ((MusicService)main.services.Find(s => s is MusicService)).musicVolume);
			Assert.Equal(0.25f, MSDKGamePreferences.GetFloat(MSDKGamePreferences.PREF_MUSIC_VOLUME, 1f));
			Assert.Equal(1f, Widget<Slider>("SfxSlider").value);

			Assert.Equal("Yes", Text("NotificationYes"));
			Assert.Null(Text("NotificationNo"));
			// Tapping the notification button turns notifications off in UserModel and swaps the
			// Yes text for No.
			Play("tap NotificationButton");
			Assert.False(Model<UserModel>().enableNotification);
			Assert.Equal("No", Text("NotificationNo"));
			Assert.Null(Text("NotificationYes"));

			// Quitting and starting again shows that the saved volume is loaded back into the
			// slider and the service.
			PlayerLoop.Quit();
			StartMain();
			Assert.Equal(0.25f, Widget<Slider>("MusicSlider").value);
			Assert.Equal(0.25f, ((MusicService)main.services.Find(s => s is MusicService)).musicVolume);
			// The saved volume is put back to 1 so that later tests start from the default.
			MSDKGamePreferences.SetFloat(MSDKGamePreferences.PREF_MUSIC_VOLUME, 1f);
		}

		[Fact]
		public void AnActionOnAnObjectWithoutItsWidgetIsReportedAndPlayGoesOn()
		{
			StartMain();
			// Each of the first three lines targets an object that lacks the needed widget. The
			// last tap still runs and shows horse 3 as sick.
			Play("tap AppleCount", "type AppleButton hi", "slide AppleButton 0.5", "tap PreviousHorseButton");
			Assert.Equal("sick", Text("Sick"));
		}
	}
}
