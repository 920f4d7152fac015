/*
 * Declares, inside the partial MSDK class, enumerations for networks, request and time scopes,
 * results, store product and transaction states and related options, plus three private delegate
 * signatures whose parameters are an IntPtr, an int and a char. Every enum member carries an
 * explicit integer, so converting between an enum and its integer depends only on these numbers. A
 * method-only attribute at the end takes a Type and keeps nothing.
 */
using UnityEngine;

public partial class MSDK {
    /// <summary>
    /// Members and values match msdk_Service one for one, so casting an msdk_NetworkId value
    /// through int to msdk_Service keeps the same name; for example, 16 maps MSDK_HOUSTON to
    /// MSDK_HOUSTON.
    /// </summary>
    public enum msdk_NetworkId {
        MSDK_NOT_A_NETWORK = 0,
        MSDK_FACEBOOK = 1,
        MSDK_GAME_CENTER = 2,
        MSDK_GAME_CIRCLE = 3,
        MSDK_GAME_SERVICES = 4,
        MSDK_GOOGLE_ANALYTICS = 5,
        MSDK_FLURRY = 6,
        MSDK_MAGNET = 7,
        MSDK_APPSPERSE = 8,
        MSDK_TAPJOY = 9,
        MSDK_TRIALPAY = 10,
        MSDK_XBOX_LIVE = 11,
        MSDK_SINA_WEIBO = 12,
        MSDK_SERVER_NOTIFICATION = 13,
        MSDK_LOCAL_NOTIFICATION = 14,
        MSDK_DNA = 15,
        MSDK_HOUSTON = 16,
    }

    public enum msdk_PlayedStatus {
        MSDK_PLAYED = 0,
        MSDK_NOT_PLAYED = 1,
        MSDK_UNKNOWN = 2,
    }

    public enum msdk_PortalType {
        MSDK_ALL = 0,
        MSDK_GOOGLE = 1,
        MSDK_AMAZON = 2,
        MSDK_WINDOWS = 3,
        MSDK_IOS = 4,
    }

    public enum msdk_ProductStatus {
        MSDK_PS_UNDEFINED = 0,
        MSDK_PS_AVAILABLE = 1,
        MSDK_PS_LOCKED = 2,
        MSDK_PS_OWNED = 3,
        MSDK_PS_OWNED_SUBSCRIPTION = 4,
    }

    public enum msdk_ProductType {
        MSDK_PT_MANAGED_CONSUMABLE = 0,
        MSDK_PT_CONSUMABLE = 1,
        MSDK_PT_SUBSCRIPTION = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so default(msdk_RequestScope) is 0, which names no member; the same
    /// holds for msdk_Status and msdk_TimeScope.
    /// </summary>
    public enum msdk_RequestScope {
        MSDK_GLOBAL = 1,
        MSDK_FRIENDS = 2,
        MSDK_NOT_A_SCOPE = 3,
    }

    /// <summary>
    /// MSDK_SUCCESS is 0, so default(msdk_Result), such as an unassigned field, reads as success.
    /// </summary>
    public enum msdk_Result {
        MSDK_SUCCESS = 0,
        MSDK_USER_CANCEL = 1,
        MSDK_USER_CLOSE = 2,
        MSDK_NETWORK_ERROR = 3,
        MSDK_BAD_PLIST_FILE = 4,
        MSDK_NETWORK_NOT_CONNECTED = 5,
        MSDK_NETWORK_NOT_FOUND = 6,
        MSDK_NOT_AUTHORIZED = 7,
        MSDK_BAD_PARAMETER = 8,
        MSDK_USER_UNACTIVATED = 9,
        MSDK_UNKNOW_ERROR = 10,
        MSDK_SAMSUNG_IAP_NOT_INSTALLED = 11,
        MSDK_SAMSUNG_IAP_NEED_UPDATE = 12,
        MSDK_MISSING_HOUSTON_PRODUCT_KEY = 13,
        MSDK_LIKED = 14,
        MSDK_NOT_LIKED = 15,
        MSDK_NOT_INITIALIZED = 16,
        MSDK_TIMEOUT = 17,
        MSDK_REQUEST_NOT_ENDED = 18,
        MSDK_XBL_XBL_UPDATE_REQUIRED = 19,
        MSDK_XBL_APP_UPDATE_REQUIRED = 20,
        MSDK_SUCCESS_OFFLINE = 21,
        MSDK_GGP_RESULT_BILLING_UNAVAILABLE = 22,
        MSDK_AD_UNAVAILABLE = 23,
        MSDK_FB_APP_NEEDED = 24,
    }

    /// <summary>
    /// Uses the same names and numbers as msdk_NetworkId, so adding or renumbering a member in only
    /// one of the two breaks the one-for-one cast between them.
    /// </summary>
    public enum msdk_Service {
        MSDK_NOT_A_NETWORK = 0,
        MSDK_FACEBOOK = 1,
        MSDK_GAME_CENTER = 2,
        MSDK_GAME_CIRCLE = 3,
        MSDK_GAME_SERVICES = 4,
        MSDK_GOOGLE_ANALYTICS = 5,
        MSDK_FLURRY = 6,
        MSDK_MAGNET = 7,
        MSDK_APPSPERSE = 8,
        MSDK_TAPJOY = 9,
        MSDK_TRIALPAY = 10,
        MSDK_XBOX_LIVE = 11,
        MSDK_SINA_WEIBO = 12,
        MSDK_SERVER_NOTIFICATION = 13,
        MSDK_LOCAL_NOTIFICATION = 14,
        MSDK_DNA = 15,
        MSDK_HOUSTON = 16,
    }

    public enum msdk_ShareType {
        MSDK_FACEBOOK_LINK = 0,
        MSDK_FACEBOOK_PHOTO = 1,
        MSDK_FACEBOOK_VIDEO = 2,
        MSDK_FACEBOOK_OG_STORY = 3,
    }

    public enum msdk_Status {
        MSDK_IN_PROGRESS = 1,
        MSDK_ENDED = 2,
        MSDK_ID_OUT_OF_RANGE = 3,
        MSDK_NOT_ALLOCATED = 4,
    }

    public enum msdk_TimeScope {
        MSDK_TODAY = 1,
        MSDK_WEEK = 2,
        MSDK_MONTH = 3,
        MSDK_YEAR = 4,
        MSDK_ALLTIME = 5,
    }

    public enum msdk_TransactionStatus {
        MSDK_TS_COMPLETED = 0,
        MSDK_TS_ALREADY_ENTITLED = 1,
        MSDK_TS_FAILED = 2,
        MSDK_TS_CANCELED = 3,
        MSDK_TS_TIMEDOUT = 4,
        MSDK_TS_REFUNDED = 5,
        MSDK_TS_UNKNOWN_STATUS = 6,
        MSDK_TS_INVALID_PRODUCT_ID = 7,
        MSDK_TS_RECEIPT_VALIDATION_FAILED = 8,
        MSDK_TS_RECEIPT_VALIDATION_NETWORK_ERROR = 9,
        MSDK_TS_LOADING = 10,
        MSDK_TS_DEFERRED = 11,
    }

    public enum msdk_VallaraServicesTokenType {
        MSDK_UBISERVICES_FACEBOOK_TOKEN = 0,
        MSDK_UBISERVICES_UPLAY_TOKEN = 1,
        MSDK_UBISERVICES_UBISERVICES_TOKEN = 2,
        MSDK_UBISERVICES_UBIMOBILE_TOKEN = 3,
    }

    public enum msdk_UserProfileDomain {
        MSDK_USERPROFILE_PUBLIC = 0,
        MSDK_USERPROFILE_PRIVATE = 1,
    }

    /// <summary>
    /// The IntPtr parameters here and in UserProfile_DisplayUnregisterAccount are raw addresses,
    /// not managed objects, so their contents must be read through marshalling.
    /// </summary>
    private delegate void Notification_Callback(System.IntPtr p_notifs, int p_index);
    private delegate void Store_RefreshCallback(char p_isIapAvailable);
    private delegate void UserProfile_DisplayUnregisterAccount(System.IntPtr p_currentProfile);
}

/// <summary>
/// AttributeUsage limits this attribute to methods; Mono AOT and IL2CPP recognise an attribute by
/// this exact name on static methods that native code calls through a delegate.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
    /// <summary>
    /// The Type argument is dropped and no state is stored, so only the attribute's presence on a
    /// method matters.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type t) { }
}
