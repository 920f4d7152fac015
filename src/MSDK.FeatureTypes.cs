/*
 * Declares, inside the partial class MSDK, the enums, plain structs and private callback delegate
 * shapes for its ad, social, leaderboard, calendar, session, storage, location, logging and
 * purchase calls. Every enum member has an explicit number, so renaming or reordering members
 * keeps its value. The structs hold fields only.
 */
using UnityEngine;

public partial class MSDK {
    public enum msdk_AdType {
        MSDK_AD_BANNER = 0,
        MSDK_AD_INTERSTITIAL = 1,
        MSDK_AD_VIDEO = 2,
        MSDK_AD_REWARDED_VIDEO = 3,
    }

    public enum msdk_FacebookMode {
        MSDK_FACEBOOK_MODE_AUTOMATIC = 0,
        MSDK_FACEBOOK_MODE_NATIVE = 1,
        MSDK_FACEBOOK_MODE_WEB = 2,
    }

    public enum msdk_InvitationActionType {
        MSDK_INVITATION_SEND = 0,
        MSDK_INVITATION_ASK_FOR = 1,
        MSDK_INVITATION_TURN = 2,
    }

    /// <summary>
    /// Units rise from minute to year; MSDK_CU_NONE is 0, the default of an unset field of this
    /// type.
    /// </summary>
    public enum msdk_CalendarUnit {
        MSDK_CU_NONE = 0,
        MSDK_CU_MINUTE = 1,
        MSDK_CU_HOUR = 2,
        MSDK_CU_DAY = 3,
        MSDK_CU_WEEK = 4,
        MSDK_CU_MONTH = 5,
        MSDK_CU_YEAR = 6,
    }

    /// <summary>
    /// Flags makes the members bits to combine: MSDK_LO_QUALIFYING | MSDK_LO_ASCENDING gives 3, and
    /// MSDK_LO_NONE, 0, means no option, so a new option needs the next power of two, 4.
    /// </summary>
    [System.Flags]
    public enum msdk_LeaderboardOptions {
        MSDK_LO_NONE = 0,
        MSDK_LO_QUALIFYING = 1,
        MSDK_LO_ASCENDING = 2,
    }

    public enum msdk_LeaderboardStatType {
        MSDK_LST_PLAYER_COUNT = 0,
        MSDK_LST_BEST_SCORE = 1,
        MSDK_LST_AVERAGE_SCORE = 2,
    }

    public enum MSDK_FACEBOOK_EVENT {
        MSDK_FB_ACTIVATED_APP = 0,
        MSDK_FB_COMPLETED_REGISTRATION = 1,
        MSDK_FB_COMPLETED_TUTORIAL = 2,
        MSDK_FB_ACHIEVED_LEVEL = 3,
        MSDK_FB_UNLOCKED_ACHIEVEMENT = 4,
        MSDK_FB_PURCHASED = 5,
        MSDK_FB_SPENT_CREDITS = 6,
    }

    public enum MSDK_FACEBOOK_PARAM {
        MSDK_FB_PARAM_LEVEL = 0,
        MSDK_FB_PARAM_NUM_ITEMS = 1,
        MSDK_FB_PARAM_SUCCESS = 2,
        MSDK_FB_PARAM_CONTENT_ID = 3,
        MSDK_FB_PARAM_CURRENCY = 4,
    }

    public enum msdk_GameSessionAccess {
        MSDK_ACCESS_READ = 0,
        MSDK_ACCESS_READ_WRITE = 1,
    }

    public enum msdk_BucketType {
        MSDK_BUCKET_OBJECT = 0,
        MSDK_BUCKET_LOG = 1,
    }

    /// <summary>
    /// Returned by value from DeviceGPSLocation; the native struct has the same fields in this order.
    /// A negative accuracy means no fix.
    /// </summary>
    public struct msdk_LocationInfo {
        /// <summary>
        /// Struct layout is sequential by default, so these field types and their order fix the
        /// bytes read from the native struct.
        /// </summary>
        public double latitude;
        public double longitude;
        public float accuracy;
    }

    /// <summary>
    /// log is a pointer to void(IntPtr userData, IntPtr message), called with userData for each
    /// line the library writes.
    /// </summary>
    public struct msdk_LogInterface {
        public System.IntPtr log;
        public System.IntPtr userData;
    }

    public struct msdk_PrimaryPurchaseResult {
        public msdk_Result result;
        public msdk_TransactionStatus status;
    }

    /// <summary>
    /// The authentication callback receives only a result; the profile callbacks receive IntPtr
    /// values, which are pointer-sized handles rather than managed objects.
    /// </summary>
    private delegate void Ubiservices_AuthCallback(msdk_Result p_result);
    private delegate void UserProfile_DisplayAccountSelection(System.IntPtr p_profiles);
    private delegate void UserProfile_DisplayMergeAccounts(System.IntPtr p_currentProfile, System.IntPtr p_otherProfile);
    private delegate void UserProfile_MergeData(System.IntPtr p_data);
}
