/*
 * Tests for the timed pack offer that the main scene shows at start, covering its texts, its
 * countdown, and its buy and cancel buttons. ThenChangeState queues a change to STORE in
 * StartingApplicationModel.startEvents. The tests show that this queued state applies once the
 * offer closes, either by a cancel tap or by the end of the countdown.
 */
using Ownion.Event;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Type;
using UnityEngine.UI;
using Xunit;

namespace Tests.GameUi
{
	public class TimedPackTest : UiWorld
	{
		/// <summary>
		/// Queues a STORE state change among the start events, so the test can see it take effect
		/// when the offer closes.
		/// </summary>
		void ThenChangeState()
		{
			Model<StartingApplicationModel>().startEvents.Enqueue(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.STORE));
		}

		[Fact]
		public void TheHeldPackIsOfferedAtStartABuyIsAnsweredUnpaidAndCancelGoesOn()
		{
			StartMain();
			Assert.Equal("Spring pack", Text("TimedPackTitle"));
			Assert.Equal("3,99 EUR", Text("TimedPackPrice"));
			Assert.Equal("40%", Text("TimedPackPourcent"));
			Assert.Equal(new[] { "Equus", "x500", "Gems", "x20", "Storm", "x1", "Consumable booster", "", "Consumable super power", "", "Helmet explorer", "" },
				new[] { Text("PackItem0Name"), Text("PackItem0Quantity"), Text("PackItem1Name"), Text("PackItem1Quantity"), Text("PackItem2Name"), Text("PackItem2Quantity"),
					Text("PackItem3Name"), Text("PackItem3Quantity"), Text("PackItem4Name"), Text("PackItem4Quantity"), Text("PackItem5Name"), Text("PackItem5Quantity") });
			Assert.Equal("+2", Text("PowerUp"));
			Assert.Equal("+1", Text("SuperPower"));
			// At the default frame time of 1/60 s, 60 frames are one second, so the countdown
			// drops from 00:02:05 to 00:02:04.
			Assert.Equal("00:02:05", Text("TimedPackTimer"));
			Play("frames 60");
			Assert.Equal("00:02:04", Text("TimedPackTimer"));

			Button buy = Widget<Button>("BuyButton");
			// The click is invoked directly, and the button stays off while the purchase is
			// pending.
			buy.onClick.Invoke();
			Assert.False(buy.interactable);
			// With the purchase pending, a cancel tap turns the buy button on again and keeps the
			// offer open, with the pack still held.
			Play("tap TimedPackCancelButton");
			Assert.True(buy.interactable);
			Assert.Equal("Spring pack", Text("TimedPackTitle"));
			Assert.NotNull(Model<TimedPackModel>().PeekPlayerTimedPack());

			ThenChangeState();
			// With a state queued, cancel closes the offer and the queued STORE state applies.
			Play("tap TimedPackCancelButton");
			Assert.Null(Text("TimedPackTitle"));
			Assert.Equal(ApplicationState.STORE, Model<ApplicationModel>().applicationState);
		}

		[Fact]
		public void TheCountdownEndsTheOfferAndDropsThePack()
		{
			StartMain();
			Play("tap TimedPackCancelButton");
			// The held pack is set to end 3 s from now.
			Model<TimedPackModel>().PeekPlayerTimedPack().serverEndDate = Timestamp.now + 3;
			ThenChangeState();
			// Dispatching CHECK_TIMED_PACK shows the offer again with the new end date.
			main.dispatcher.Dispatch(new TimedPackEvent(TimedPackEvent.CHECK_TIMED_PACK, "test"));
			// 170 frames are about 2.83 s, so 1 s is still shown. 20 more frames pass the 3 s
			// mark, which hides the timer and drops the pack.
			Play("frames 170");
			Assert.Equal("00:00:01", Text("TimedPackTimer"));
			Play("frames 20");
			Assert.Null(Text("TimedPackTimer"));
			Assert.Null(Model<TimedPackModel>().PeekPlayerTimedPack());
			Assert.Equal(ApplicationState.STORE, Model<ApplicationModel>().applicationState);
		}
	}
}
