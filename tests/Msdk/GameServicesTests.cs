/*
 * Tests for the game's store service and preferences running on the native binding. Two test hooks
 * from the "mobilesdk" library set whether a purchase is paid and list a product with its price.
 * Buy builds the main scene, records which of the canceled, released and consumed signals fire for
 * one purchase, and returns them in order. Every test that marks purchases as paid resets the flag
 * in a finally block, so the following tests see unpaid purchases.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Player.Scenes;
using Prisaro.Service;
using UnityEngine;
using Xunit;

namespace Tests.Msdk
{
	/// <summary>The game's store and preferences classes, on the binding, as the main context registers them.</summary>
	public class GameServicesTests : World
	{
		[DllImport("mobilesdk")] static extern void msdk_test_SetStorePaid(byte paid);
		[DllImport("mobilesdk")] static extern void msdk_test_ListStoreItem(string identifier, float price, string formattedPrice);

		/// <summary>
		/// Runs frames before buying so the service is ready, then runs frames after buying so the
		/// outcome arrives before the list is returned.
		/// </summary>
		static List<string> Buy(string identifier)
		{
			MSDKPrimaryStoreService store = (MSDKPrimaryStoreService)MainScene.Build().services.Find(s => s is MSDKPrimaryStoreService);
			PlayerLoop.RunFrames(3);
			List<string> ends = new List<string>();
			store.canceled.Bind(b => ends.Add("canceled"));
			store.released.Bind(b => ends.Add("released"));
			store.consumed.Bind(t => ends.Add("consumed"));
			store.BuyItem(identifier);
			PlayerLoop.RunFrames(3);
			return ends;
		}

		[Fact]
		public void UnpaidPurchaseEndsCanceledAndIsNeverConsumed()
		{
			// Purchases are unpaid by default, so the only outcome is canceled.
			Assert.Equal(new[] { "canceled" }, Buy("prisaro.timedpack.spring"));
		}

		[Fact]
		public void AProductTheStoreDoesNotListIsReleasedEvenWhenPaid()
		{
			// Paid, but the product is not listed by the store, so the purchase is released rather
			// than consumed.
			msdk_test_SetStorePaid(1);
			try { Assert.Equal(new[] { "released" }, Buy("pack_unlisted")); }
			finally { msdk_test_SetStorePaid(0); }
		}

		[Fact]
		public void PurchasePaidByTheTestIsConsumed()
		{
			msdk_test_SetStorePaid(1);
			try { Assert.Equal(new[] { "consumed" }, Buy("prisaro.timedpack.spring")); }
			finally { msdk_test_SetStorePaid(0); }
		}

		[Fact]
		public void StoreItemPriceComesFromTheStoreListing()
		{
			// The listing set here is what GetPrimaryStoreItem reads back.
			msdk_test_ListStoreItem("pack_2", 4.99f, "$4.99");
			MSDKStorePack pack = MSDKPrimaryStoreService.GetPrimaryStoreItem("pack_2", false).item.storePack;
			Assert.Equal(4.99f, pack.m_price);
			Assert.Equal("$4.99", pack.m_formattedPrice);
			// For a product that was never listed, the formatted price is null.
			Assert.Null(MSDKPrimaryStoreService.GetPrimaryStoreItem("pack_3", false).item.storePack.m_formattedPrice);
		}

		[Fact]
		public void PreferenceNeverSetGivesItsDefaultAndASetOneIsKept()
		{
			// A key that was never written gives back the default passed in.
			Assert.Equal(0.5f, MSDKGamePreferences.GetFloat("test_never_set", 0.5f));
			MSDKGamePreferences.SetFloat("test_volume", 0.25f);
			Assert.Equal(0.25f, MSDKGamePreferences.GetFloat("test_volume", 1f));
		}
	}
}
