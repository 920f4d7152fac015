/*
 * Tests for browsing the paddock in the main scene by horizontal swipes and the previous and next
 * buttons. Selecting a horse asks for confirmation only while an activity is running. A swipe that
 * is too short, too slow or started too far left changes nothing.
 */
using Assets.Source.View.Layout;
using Prisaro.Model;
using Xunit;

namespace Tests.GameUi
{
	public class PaddockTest : UiWorld
	{
		[Fact]
		public void SwipesBrowseThePaddockAndSelectingAHorseAsksToLeaveTheActivity()
		{
			StartMain();
			// Stats of the first paddock horse, read from their text objects.
			Assert.Equal(new[] { "5", "/10", "7", "6" }, new[] { Text("Jump"), Text("MaxJump"), Text("Speed"), Text("Stamina") });
			// A 100 px drag to the left moves to the next horse, so the shown stats and the
			// pagination bullet change to index 1.
			Play("touch 1000 500", "move 900 500", "release");
			Assert.Equal(new[] { "12", "/20" }, new[] { Text("Jump"), Text("MaxJump") });
			Assert.Equal(1, Widget<PaginationBulletLayout>("PaddockBullets").selectedIndex);
			// A drag to the right returns to the first horse, and Previous from there lands on
			// horse 3.
			Play("touch 900 500", "move 1000 500", "release", "tap PreviousHorseButton");

			HorsesModel horses = Model<HorsesModel>();
			Assert.Equal(3u, horses.GetCurrentPaddockHorse().id);
			Play("tap SelectHorseButton");
			Assert.Equal("LEAVE THE CHALLENGE?", Text("Title"));
			// Cancelling the confirmation keeps the current horse. Confirming switches to horse 3,
			// clears the current objective and turns the select button off for the horse that is
			// now current.
			Play("tap ConfirmCancelButton", "tap SelectHorseButton", "tap ConfirmButton");
			Assert.Equal(3u, horses.currentHorseId);
			Assert.Null(Model<NavigationModel>().CurrentObjective());
			Assert.False(Widget<UnityEngine.UI.Button>("SelectHorseButton").interactable);
		}

		[Fact]
		public void ShortSlowOrOutsideSwipesChangeNothing()
		{
			StartMain();
			// A 40 px drag is too short to count.
			Play("touch 1000 500", "move 960 500", "release");
			// An 200 px drag held for 60 frames, about one second, is too slow to count.
			Play("touch 1000 500", "move 800 500", "frames 60", "release");
			// A drag starting at x 200 is ignored.
			Play("touch 200 500", "move 100 500", "release");
			Assert.Equal(1u, Model<HorsesModel>().GetCurrentPaddockHorse().id);
			// A 60 px drag is enough, so the threshold lies between 40 and 60 px.
			Play("touch 1000 500", "move 940 500", "release");
			Assert.Equal(2u, Model<HorsesModel>().GetCurrentPaddockHorse().id);
		}

		[Fact]
		public void WithoutAnActivitySelectingSwitchesAtOnce()
		{
			StartMain();
			// Once the activities are cancelled, selecting a horse switches at once and opens no
			// popup.
			Model<NavigationModel>().CancelActivities();
			Play("tap PreviousHorseButton", "tap SelectHorseButton");
			Assert.Null(Text("Title"));
			Assert.Equal(3u, Model<HorsesModel>().currentHorseId);
		}
	}
}
