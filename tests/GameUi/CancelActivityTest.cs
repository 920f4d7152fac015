/*
 * Starts the main scene and works its cancel-activity button through taps. It checks the
 * confirmation popup, the navigation model's current objective, and when the button can be
 * pressed.
 */
using Assets.Source.Service;
using Player.Scenes;
using Prisaro.Event;
using Prisaro.Model;
using QuestTool.Type;
using UnityEngine.UI;
using Xunit;

namespace Tests.GameUi
{
	public class CancelActivityTest : UiWorld
	{
		[Fact]
		public void TheActivityIsCancelledOnceConfirmed()
		{
			StartMain();
			Button cancel = Widget<Button>("CancelActivityButton");
			Assert.True(cancel.interactable);
			Play("tap CancelActivityButton");
			// Tapping the button opens a popup titled LEAVE THE CHALLENGE?.
			Assert.Equal("LEAVE THE CHALLENGE?", Text("Title"));
			// ConfirmCancelButton closes the popup and leaves the objective in place.
			Play("tap ConfirmCancelButton");
			Assert.Null(Text("Title"));
			Assert.NotNull(Model<NavigationModel>().CurrentObjective());
			// ConfirmButton cancels the objective and leaves the button disabled.
			Play("tap CancelActivityButton", "tap ConfirmButton");
			Assert.Null(Model<NavigationModel>().CurrentObjective());
			Assert.False(cancel.interactable);
		}

		[Fact]
		public void AMandatoryStoryQuestCannotBeCancelled()
		{
			StartMain();
			Button cancel = Widget<Button>("CancelActivityButton");
			StoryQuest quest = new StoryQuest();
			quest.mandatoryQuest = true;
			Objective objective = new Objective();
			objective.type = ObjectiveType.STORY_QUEST;
			objective.relatedActivity = quest;
			Model<NavigationModel>().PushObjective(objective);
			// A mandatory story quest disables the button; the flag is then cleared and the
			// objective pushed again before the button is checked.
			Assert.False(cancel.interactable);
			quest.mandatoryQuest = false;
			Model<NavigationModel>().PushObjective(objective);
			Assert.True(cancel.interactable);
			Play("tap CancelActivityButton");
			Assert.Equal("LEAVE THE CHALLENGE?", Text("Title"));
		}

		[Fact]
		public void WithoutAStoryQuestServiceTheObjectiveDecides()
		{
			main = MainScene.Build();
			// The story quest service is removed before any frame runs, which leaves the objective
			// alone to decide, and the button ends up interactable.
			main.UnregisterService(main.services.Find(s => s.serviceId == ScenarioService.STORY_QUEST));
			UnityEngine.PlayerLoop.RunFrames(5);
			Assert.True(Widget<Button>("CancelActivityButton").interactable);
		}

		[Fact]
		public void ADestroyedButtonNoLongerFollowsTheObjective()
		{
			StartMain();
			Button cancel = Widget<Button>("CancelActivityButton");
			// Unity destroys the object at the end of the frame, so a frame runs before the cancel
			// event. The button's interactable stays true because nothing updates it any more.
			UnityEngine.Object.Destroy(cancel.gameObject);
			Play("frames 1");
			main.dispatcher.Dispatch(new ActivityEvent(ActivityEvent.CANCEL_ACTIVITIES));
			Assert.True(cancel.interactable);
		}
	}
}
