/*
 * Calls to the native MSDK binding, one test per group. Most groups follow the same pattern: a
 * Call starts a request, Status and Result poll it, and Release frees it. Here each request ends
 * by the time it is polled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests.Msdk
{
	/// <summary>One test a group of the native SDK binding, through its public declarations.</summary>
	public class MsdkTests
	{
		/// <summary>
		/// The shape of the native log callback, which receives its user data and a message
		/// pointer.
		/// </summary>
		delegate void LogLine(IntPtr userData, IntPtr message);
		static readonly List<string> logged = new List<string>();
		/// <summary>
		/// Kept in a static field so the delegate stays reachable for as long as native code holds
		/// the function pointer made from it.
		/// </summary>
		static readonly LogLine logLine = (userData, message) => logged.Add(Marshal.PtrToStringAnsi(message));

		[Fact]
		public void LifeCycleEndsAndTheAllocatorKeepsItsBytes()
		{
			// Init has already ended before any call.
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.msdk_StatusInit());
			IntPtr block = MSDK.DefaultAllocator_Alloc(16);
			// A 64-bit value is written at offset 8 to check that the reallocation keeps the data.
			Marshal.WriteInt64(block, 8, 42);
			// Growing to 256 bytes with a 64-byte alignment must return an address divisible by 64
			// that still holds the 42.
			block = MSDK.DefaultAllocator_ReallocAligned(block, 256, 64);
			Assert.Equal(0, block.ToInt64() % 64);
			Assert.Equal(42, Marshal.ReadInt64(block, 8));
			MSDK.DefaultAllocator_Free(block);
		}

		[Fact]
		public void AdInitIsRequestedPolledAndEnded()
		{
			char id = MSDK.Ad_CallInit();
			// The request id returned must fall between 1 and 127.
			Assert.InRange(id, (char)1, (char)127);
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Ad_StatusInit(id));
			Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.Ad_ResultInit(id));
			MSDK.Ad_ReleaseInit(id);
		}

		[Fact]
		public void StoreInitAndRestoreEnd()
		{
			MSDK.Store_CallInit();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Store_StatusInit());
			Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.Store_ResultInit());
			MSDK.Store_CallRestoreItems();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Store_StatusRestoreItems());
			MSDK.Store_ReleaseRestoreItems();
			MSDK.Store_Release();
		}

		[Fact]
		public void LocalNotificationIsScheduledAndReadBack()
		{
			// ANSI copies of the strings, in unmanaged memory, for the notification calls.
			IntPtr title = Marshal.StringToHGlobalAnsi("Hi"), key = Marshal.StringToHGlobalAnsi("horse"), value = Marshal.StringToHGlobalAnsi("Ro");
			IntPtr note = MSDK.Notification_CreateLocal();
			MSDK.Notification_SetTitle(note, title);
			MSDK.Notification_AddKeyValue(note, key, value);
			MSDK.Notification_SetIsDisplayed(note, MSDK.MSDK_TRUE);
			MSDK.Notification_SetFireTime(note, 60);
			MSDK.Notification_ScheduleLocal(note);
			// The scheduled list's first pointer is this notification, and it becomes zero after
			// the cancel.
			Assert.Equal(note, Marshal.ReadIntPtr(MSDK.Notification_GetScheculed()));
			Assert.Equal("Hi", Marshal.PtrToStringAnsi(MSDK.Notification_GetTitle(note)));
			Assert.Equal("Ro", Marshal.PtrToStringAnsi(MSDK.Notification_GetCustomValue(note, key)));
			// The fire date must be within 5 s of now plus the 60 s that were set.
			Assert.Equal(DateTime.Now.AddSeconds(60), DateTime.Parse(Marshal.PtrToStringAnsi(MSDK.Notification_GetDate(note))), TimeSpan.FromSeconds(5));
			MSDK.Notification_CancelLocal(note);
			Assert.Equal(IntPtr.Zero, Marshal.ReadIntPtr(MSDK.Notification_GetScheculed()));
			MSDK.Notification_ReleaseLocal(note);
		}

		[Fact]
		public void GameAchievementsAreFetched()
		{
			MSDK.Achievement_CallGameAchievements(MSDK.msdk_NetworkId.MSDK_GAME_CENTER);
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Achievement_StatusAchievements(MSDK.msdk_NetworkId.MSDK_GAME_CENTER));
			MSDK.Achievement_ReleaseAchievements(MSDK.msdk_NetworkId.MSDK_GAME_CENTER);
			Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.Achievement_ShowNativeInterface(MSDK.msdk_NetworkId.MSDK_GAME_CENTER));
		}

		[Fact]
		public void LeaderboardRequestsArePolledToTheirEnd()
		{
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Leaderboard_StatusStats());
			// Polls the publish request with id 1.
			Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.Leaderboard_ResultPublishScore((char)1));
			MSDK.Leaderboard_ReleasePublishScore((char)1);
		}

		[Fact]
		public void SocialConnectionConnectsAndLogsOut()
		{
			MSDK.SocialConnection_CallConnect(MSDK.msdk_NetworkId.MSDK_FACEBOOK);
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.MSDK_FACEBOOK));
			Assert.Equal(MSDK.MSDK_TRUE, MSDK.SocialConnection_IsConnected(MSDK.msdk_NetworkId.MSDK_FACEBOOK));
			MSDK.SocialConnection_Logout(MSDK.msdk_NetworkId.MSDK_FACEBOOK);
			Assert.Equal(MSDK.MSDK_FALSE, MSDK.SocialConnection_IsConnected(MSDK.msdk_NetworkId.MSDK_FACEBOOK));
		}

		[Fact]
		public void AnalyticsEventReachesTheRegisteredLogger()
		{
			// Passes the callback to the native logger, so native log lines are added to the
			// logged list.
			MSDK.msdk_LogInterface log = new MSDK.msdk_LogInterface { log = Marshal.GetFunctionPointerForDelegate(logLine) };
			MSDK.Logging_RegisterLogger(ref log);
			MSDK.Analytics_TrackFbEvent(MSDK.MSDK_FACEBOOK_EVENT.MSDK_FB_ACHIEVED_LEVEL);
			// The expected line is the function name followed by the event's number.
			Assert.Contains("Analytics_TrackFbEvent 3", logged);
		}

		[Fact]
		public void UserProfileInitsAndSaves()
		{
			MSDK.UserProfile_CallInit();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.UserProfile_StatusInit());
			Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.UserProfile_ResultInit());
			MSDK.UserProfile_SaveGameData();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.UserProfile_SaveGameDataOnlineStatus());
		}

		[Fact]
		public void MailboxIsFetched()
		{
			MSDK.Mailbox_CallGet();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.Mailbox_StatusGet());
			MSDK.Mailbox_ReleaseGet();
		}

		[Fact]
		public void GameSessionsAreFetchedAndCreateStatusIsRead()
		{
			MSDK.GameSession_CallGet();
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.GameSession_StatusGet());
			Assert.Equal(MSDK.msdk_Status.MSDK_ENDED, MSDK.GameSession_StatusCreate());
		}

		[Fact]
		public void DeviceAnswersFromThisMachine()
		{
			// Device time is compared against the Unix time in seconds, with 5 s of slack on
			// either side.
			Assert.InRange(MSDK.DeviceTime(), (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
			Assert.True(MSDK.DeviceGPSLocation().accuracy < 0);
			MSDK.GamePreferences_Flush();
		}
	}
}
