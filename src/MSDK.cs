using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Hide the C functions calls of the plugin into a more friendly C# class.
/// </summary>
public partial class MSDK{

#region CONSTANT
	/// <summary>
	/// The native library takes and returns one-byte booleans, and this class passes them as char
	/// marshalled to one byte. Compare native flags with MSDK_TRUE and MSDK_FALSE rather than
	/// casting to bool, so the byte value is what gets compared. MSDK_TRUE is 1.
	/// </summary>
	[MarshalAs(UnmanagedType.I1)]
	public static readonly char MSDK_TRUE = (char) 1;
	/// <summary>
	/// Zero is the false flag. It is the value to send when turning a service or option off through
	/// any char flag parameter.
	/// </summary>
	[MarshalAs(UnmanagedType.I1)]
	public static readonly char MSDK_FALSE = (char) 0;
#endregion

#region GLOBAL CALLBACKS
	/// <summary>
	/// This holds the store refresh delegate whose function pointer is handed to
	/// Store_RegisterRefreshCallbackUnity as a long. The native side keeps only that raw pointer,
	/// so this static reference is what stops the garbage collector from reclaiming the delegate.
	/// If it were collected, the next native refresh would call into freed memory. Keep the field
	/// assigned for as long as native code may call back.
	/// </summary>
	private static Store_RefreshCallback refreshCallback;
	/// <summary>
	/// This keeps the notification delegate alive after its pointer is given to
	/// Notification_DefinePointer, for the same reason as refreshCallback. Replacing the field
	/// without defining a new pointer leaves the native side calling the old delegate.
	/// </summary>
	private static Notification_Callback notificationCallback;
	/// <summary>
	/// This keeps the delegate alive whose pointer goes to Ubiservices_DefinePointers. Native code
	/// stores only the address, so dropping this reference while authentication can still call back
	/// leaves a dangling pointer.
	/// </summary>
	private static Ubiservices_AuthCallback authCallback;
	
	// Private variable to lock until the account is returned
	private static Dictionary<string, IntPtr> profiles = new Dictionary<string, IntPtr>();
	// Shared Callbacks
	private static UserProfile_DisplayAccountSelection displayCallback;
	/// <summary>
	/// This is the second of the four user profile delegates. UserProfile_DefinePointers takes them
	/// in the order display, merge, unregister, merge data, and swapping two calls the wrong
	/// handler with the wrong arguments.
	/// </summary>
	private static UserProfile_DisplayMergeAccounts mergeCallback;
	/// <summary>
	/// This is the third pointer passed to UserProfile_DefinePointers. It must stay referenced
	/// while an unregister prompt can still come from native code.
	/// </summary>
	private static UserProfile_DisplayUnregisterAccount unregisterCallback;
	/// <summary>
	/// This is the fourth and last pointer passed to UserProfile_DefinePointers. Like the other
	/// callback fields, it must outlive every native call that may invoke it.
	/// </summary>
	private static UserProfile_MergeData mergeDataCallback;
#endregion

#region MIDDLEWARE CALLBACKS
	// Mailbox
	private static Dictionary<string, IntPtr> mailsInCreation = new Dictionary<string, IntPtr>();
	// GameSession
	private static Dictionary<string, IntPtr> sessionsInCreation = new Dictionary<string, IntPtr>();
	// GameSession's UserAccess
	private static Dictionary<string, IntPtr> userAccess = new Dictionary<string, IntPtr>();
    // GameSession's buckets
    private static Dictionary<string, IntPtr> bucketsInCreation = new Dictionary<string, IntPtr>();
#endregion

#region CAMPAIGN TRACKING
	
	/// <summary>
	/// There is no EntryPoint here, so the C# method name is the native symbol; renaming the method
	/// breaks the lookup at the first call. The mask is passed as a 32-bit unsigned value with no
	/// checking on this side.
	/// </summary>
	[DllImport ("mobilesdk")]
    public static extern void set_s_CampaignMask(uint arg0);

	/// <summary>
	/// The native symbol is taken from the method name, so keep the name unchanged. It takes no
	/// arguments and reports no status, so nothing here shows whether tracking started.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern void CampaignTracking_Init();
	
	/// <summary>
	/// EntryPoint binds the native symbol, so the C# name may differ from it. p_SpecialEvent is a
	/// raw unmanaged pointer and must point to memory that stays valid for the whole call.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "CampaignTracking_TrackSpecialEvent")]	
	private static extern void _CampaignTracking_TrackSpecialEvent(IntPtr p_SpecialEvent);
#endregion
	
#region DEFAULTALLOCATOR
	
	/// <summary>
	/// The size is in bytes as a 32-bit unsigned value, so one block cannot exceed what uint holds.
	/// A block from this allocator belongs to it and goes back through DefaultAllocator_Free or one
	/// of the Realloc calls, not through Marshal.FreeHGlobal. Test the result against IntPtr.Zero
	/// before writing to it.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern IntPtr DefaultAllocator_Alloc(uint p_size);

	/// <summary>
	/// p_alignement is a byte count, for example 16 for a 16-byte boundary. Resize a block from
	/// here with DefaultAllocator_ReallocAligned rather than DefaultAllocator_Realloc, or the new
	/// block may not keep that boundary.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern IntPtr DefaultAllocator_AllocAligned(uint p_size, uint p_alignement);

	/// <summary>
	/// Once this returns, keep only the returned pointer. p_oldPtr may have been moved, so reading
	/// or freeing it afterwards is not defined by this binding. The size is the new total in bytes,
	/// not an increment.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern IntPtr DefaultAllocator_Realloc(IntPtr p_oldPtr, uint p_size);

	/// <summary>
	/// This is the counterpart for blocks from DefaultAllocator_AllocAligned. Pass the same
	/// alignment used at allocation so the moved block keeps it.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern IntPtr DefaultAllocator_ReallocAligned(IntPtr p_oldPtr, uint p_size, uint p_alignement);

	/// <summary>
	/// Pass only pointers that came from this allocator. Each block is freed once, and the pointer
	/// is not used again after this call.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern void DefaultAllocator_Free(IntPtr p_ptr);

	/// <summary>
	/// This is the largest size the allocator reports it will hand out, in bytes. Check requests
	/// against it before calling Alloc with a computed size that could exceed it.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern uint DefaultAllocator_GetMaxAllocationSize();

	/// <summary>
	/// This is the alignment in bytes that plain DefaultAllocator_Alloc blocks have. Use
	/// AllocAligned only when a larger boundary is needed.
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern uint DefaultAllocator_GetAlignment();

	/// <summary>
	/// It returns IntPtr rather than string, so the marshaller does not try to free a buffer it
	/// does not own. Read the text with Marshal.PtrToStringAnsi and leave the pointer to native
	/// code.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="DefaultAllocator_GetName")]
	private static extern IntPtr _DefaultAllocator_GetName();

#endregion

	
#region INIT
	
	/// <summary>
	/// It takes the same unmanaged init-fields block as InitializationFields_Init and msdk_Init.
	/// The block must stay allocated until all of these calls have returned.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "msdk_ChangeDbName")]
	private static extern void msdk_ChangeDbName(IntPtr p_initFields);
    
	/// <summary>
	/// Init the MSDK.
	/// </summary>
	/// <param name="initFields">Init fields.</param>
	[DllImport ("mobilesdk", EntryPoint = "InitializationFields_Init")]
	private static extern void InitializationFields_Init(IntPtr p_initFields);

	/// <summary>
	/// Launch the MSDK.
	/// Give all the init variables.
	/// </summary>
	/// <param name="p_initFields">Init fields.</param>
	[DllImport ("mobilesdk", EntryPoint = "msdk_Init")]
	private static extern void msdk_Init(IntPtr p_initFields);


	/// <summary>
	/// Set flag to true or false to enable/disable the service at anytime
	/// </summary>
	/// <param name="p_service">Service to check.</param>
	[DllImport ("mobilesdk", EntryPoint = "msdk_ActivateService")]
	private static extern void msdk_ActivateService(msdk_Service p_service, [MarshalAs(UnmanagedType.I1)] char p_flag);

	/// <summary>
	/// Checks the init status.
	/// </summary>
	/// <returns>The init status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "msdk_StatusInit")]
	public static extern msdk_Status msdk_StatusInit();
    
	/// <summary>
	/// Pause MSDK.
	/// Use it in your OnPause method
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "msdk_Pause")]
	public static extern void msdk_Pause();

	/// <summary>
	/// Resume MSDK.
	/// Use it in your OnResume method
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "msdk_Resume")]
	public static extern void msdk_Resume();

	/// <summary>
	/// Uninitialize MSDK.
	/// Use it in your OnDestroy method
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "msdk_Uninit")]
	public static extern void msdk_Uninit();

	/// <summary>
	/// msdk_OnActivityResult the specified requestCode, resultCode and intentData.
	/// </summary>
	/// <param name="requestCode"></param>
	/// <param name="resultCode">Result code.</param>
	/// <param name="intentData">Intent data.</param>
	[DllImport ("mobilesdk", EntryPoint = "msdk_OnActivityResult")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern char msdk_OnActivityResult([MarshalAs(UnmanagedType.I4)] int requestCode,
	                                                [MarshalAs(UnmanagedType.I4)] int resultCode,
	                                                IntPtr intentData);

#endregion

#region LOG
	/// <summary>
	/// Logging_s the register logger.
	/// <remarks>Register a log interface that will use the game one instead of the MSDK one.</remarks></summary>
	/// <param name="p_interface">P_interface.</param>
	[DllImport ("mobilesdk", EntryPoint = "Logging_RegisterLogger")]
	public static extern void Logging_RegisterLogger(ref msdk_LogInterface p_interface);
#endregion
	
#region ADS

	/// <summary>
	/// Converts the Ad type into a readable one.
	/// </summary>
	/// <returns>The Ad type as a string</returns>
	/// <param name="p_type">Ad type.</param>
	[DllImport ("mobilesdk", EntryPoint="msdk_AdType_String")]
	private static extern IntPtr _msdk_AdType_String(msdk_AdType p_type);

	/// <summary>
	/// It takes no arguments and returns nothing, so this call gives no sign of success or failure.
	/// Any init outcome has to be read through the Ad_CallInit status and result functions.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="AdNetwork_InitFlurryAds")]
	public static extern void AdNetwork_InitFlurryAds();

	/// <summary>
	/// Configures the currency of the specified service
	/// </summary>
	/// <param name="currencyName">Currency name.</param>
	/// <param name="msdk_Service">Msdk_ service.</param>
	/// <param name="currencyId">Currency identifier.</param>
	[DllImport ("mobilesdk", EntryPoint="Ad_ConfigureCurrency")]
	private static extern void Ad_ConfigureCurrency(IntPtr currencyName, IntPtr msdk_Service, IntPtr currencyId);

	/// <summary>
	/// Starts the initialisation of the ads.
	/// </summary>
	/// <returns><c>MSDK_TRUE</c>, if the call was successful, <c>MSDK_FALSE</c> otherwise</returns>
	[DllImport ("mobilesdk", EntryPoint = "Ad_CallInit")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern char Ad_CallInit();

	/// <summary>
	/// Finds the status of the initialisation.
	/// </summary>
	/// <returns>The current status.</returns>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_StatusInit")]
	public static extern msdk_Status Ad_StatusInit([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Finds the result of the initialisation.
	/// To be called when Ad_StatusInit returns MSDK_CALLRESULT_RECEIVED
	/// </summary>
	/// <returns>The current result.</returns>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_ResultInit")]
	public static extern msdk_Result Ad_ResultInit([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Deletes the ad manager.
	/// </summary>
	/// <returns>The ad manager.</returns>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_ReleaseInit")]
	public static extern void Ad_ReleaseInit([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Loads an ad in background without displaying it.
	/// </summary>
	/// <returns>MSDK_TRUE if the request could be sent, false otherwise</returns>
	/// <param name="p_adInfo">Information about the ad to load</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_CallPreload")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern char Ad_CallPreload(IntPtr p_adInfo);

	/// <summary>
	/// Gets the status of the request.
	/// </summary>
	/// <returns>The status.</returns>
	/// <param name="p_id">Identifier of the ad data</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_StatusPreload")]
	public static extern msdk_Status Ad_StatusPreload([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Gets the result of the request.
	/// </summary>
	/// <returns>The result.</returns>
	/// <param name="p_id">Identifier of the ad data</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_ResultPreload")]
	public static extern msdk_Result Ad_ResultPreload([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Displays the ad on the screen.
	/// </summary>
	/// <param name="p_id">Identifier of the ad data</param>
	[DllImport ("mobilesdk")]
	public static extern void Ad_Display([MarshalAs (UnmanagedType.I1)] char p_adId);

	/// <summary>
	/// Gets the list of possible events.
	/// </summary>
	/// <returns>The events.</returns>
	/// <param name="p_id">Identifier of the ad data</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_Events")]
	private static extern IntPtr Ad_Events([MarshalAs (UnmanagedType.I1)] char p_adId);

	/// <summary>
	/// Deletes the ad.
	/// </summary>
	/// <param name="p_handle">Identifier of the ad data</param>
	[DllImport ("mobilesdk", EntryPoint="Ad_Delete")]
	public static extern void Ad_Delete([MarshalAs (UnmanagedType.I1)] char p_adId);

	/// <summary>
	/// Tell MSDK to start using the virtual currency provided via the Airpush dashboard. Pass the neme of the virtual currency string in the parameter list.
	/// </summary>
	/// <returns>MSDK_TRUE if the call was successful, <c>MSDK_FALSE</c> otherwise</returns>
	/// <param name="p_currencyName">Currency_name.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_CallVirtualCurrency")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Ad_CallVirtualCurrency(IntPtr p_currencyName);

	/// <summary>
	/// Finds the status of the virtual currency.
	/// To be called after Ad_CallVirtualCurrency
	/// </summary>
	/// <returns>The current status.</returns>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_StatusVirtualCurrency")]
	public static extern msdk_Status Ad_StatusVirtualCurrency([MarshalAs (UnmanagedType.I1)] char p_id);

	/// <summary>
	/// Finds the result of the virtual currency.
	/// To be called when Ad_StatusinitVirtualCurrency returns MSDK_CALLRESULT_RECEIVED
	/// </summary>
	/// <returns>The current result.</returns>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_ResultVirtualCurrency")]
	private static extern IntPtr Ad_ResultVirtualCurrency([MarshalAs (UnmanagedType.I1)] char p_id);
	/// <summary>
	/// Releases the virtual currency.
	/// To be called when you don't use the result anymore
	/// </summary>
	/// <param name="p_id">Identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ad_ReleaseVirtualCurrency")]
	public static extern void Ad_ReleaseVirtualCurrency ([MarshalAs (UnmanagedType.I1)] char p_id);

#endregion

#region TECH
	/// <summary>
	/// Create a message with name, title and userInfo
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_title">title</param>
	/// <param name="p_userInfo">userInfo</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_Create")]
	private static extern IntPtr Message_Create(IntPtr p_message, IntPtr p_title, IntPtr p_userInfo);

	/// <summary>
	/// Add a type of share in the message
	/// <remarks>Facebook and twitter</remarks>
	/// <remarks>Android wall only added in the default MSDK UI</remarks>
	/// </summary>
	/// <param name="p_message">message</param>
	/// <param name="p_type">type of share</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddShareType")]
	private static extern IntPtr Message_AddShareType(IntPtr p_message, msdk_ShareType p_type);

	/// <summary>
	/// Add a link to the message			
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_link">link</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddLinkFacebook")]
	private static extern void Message_AddLinkFacebook(IntPtr p_message, IntPtr p_linkName, IntPtr p_linkCaption, IntPtr p_linkDescription);

	/// <summary>
	/// Add a link to the message			
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_link">link</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddLink")]
	private static extern void Message_AddLink(IntPtr p_message, IntPtr p_link);
	
	/// <summary>
	/// Add a picture URL to the message
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_picture">link to picture</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddPictureUrl")]
	private static extern void Message_AddPictureUrl(IntPtr p_message, IntPtr p_pictureUrl);

	/// <summary>
	/// Add a picture to the message
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_picture">link to picture</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddPicture")]
	private static extern void Message_AddPicture(IntPtr p_message, IntPtr p_picturePath);


	/// <summary>
	/// Add the object you are sharing			
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_action">name of the action</param>
	/// <param name="p_objectType">name of the object</param>
	/// <param name="p_object">define with Message_CreateObject</param>
	/// <param name="p_isExplicit">is true, do custom object + action</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddActionObjectFacebook")]
	private static extern void Message_AddActionObjectFacebook(IntPtr p_message, IntPtr p_action, IntPtr p_objectType,  IntPtr p_object, [MarshalAs (UnmanagedType.I1)] char p_isExplicit);

	/// <summary>
	/// Override SSO and use the FB dialog
	/// </summary>
	/// <param name="p_message">message.</param>
	/// <param name="p_mode">mode.</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_UseFacebookDialog")]
	private static extern void Message_UseFacebookDialog(IntPtr p_message, msdk_FacebookMode p_mode);

	/// <summary>
	/// Add the object property			
	/// </summary>
	/// <param name="p_message">message.</param>
	/// <param name="KeyValuePair">Key_values.</param>
	/// <param name="value">Value.</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddActionPropertyFacebook")]
	private static extern void Message_AddActionPropertyFacebook(IntPtr p_message, IntPtr KeyValuePair, IntPtr value);
	
	/// <summary>
	/// Add a property to the object you are sharing			
	/// </summary>
	/// <param name="p_message">p_message.</param>
	/// <param name="KeyValuePair">Key_values.</param>
	/// <param name="value">Value.</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_AddObjectPropertyFacebook")]
	private static extern void Message_AddObjectPropertyFacebook(IntPtr p_message, IntPtr KeyValuePair, IntPtr value);


	/// <summary>
	/// Add a property to the object you are sharing			
	/// </summary>
	/// <param name="p_message">name</param>
	/// <param name="p_object">NV pairs, titla and url</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_CustomizeObjectfacebook")]
	private static extern void Message_CustomizeObjectfacebook(IntPtr p_message, IntPtr p_title, IntPtr p_imageUrl, IntPtr p_url, IntPtr p_description);

	/// <summary>
	/// Releases memory used by the message.
	/// </summary>
	/// <param name="p_message">Message.</param>
	[DllImport ("mobilesdk", EntryPoint = "Message_Release")]
	private static extern void Message_Release(IntPtr p_message);
#endregion

#region INVITATION
	/// <summary>
	/// Invite a friend by opening invite interface.
	/// </summary>
	/// <param name="p_title">Title</param>
	/// <param name="p_message">Message</param>
	/// <param name="p_users">Users to which the invitation should be send.</param>
	[DllImport ("mobilesdk", EntryPoint = "Invitation_CallInvite")]
	[return: MarshalAs (UnmanagedType.I1)]
	private static extern void Invitation_CallInvite(msdk_NetworkId p_networkId, IntPtr p_title, IntPtr p_message, IntPtr p_users, IntPtr p_extraDatas);

	/// <summary>
	/// Status of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_StatusInvite")]
	public static extern msdk_Status Invitation_StatusInvite(msdk_NetworkId p_networkId);

	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ResultInvite")]
	public static extern msdk_Result Invitation_ResultInvite(msdk_NetworkId p_networkId);

	/// <summary>
	/// Release Invitation Result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ReleaseInvite")]
	public static extern void Invitation_ReleaseInvite(msdk_NetworkId p_networkId);

	/// <summary>
	/// Create Invitation Request
	/// </summary>
	/// <param name="p_networkId">P_network identifier.</param>
	/// <param name="p_title">P_title.</param>
	/// <param name="p_message">P_message.</param>
	[DllImport ("mobilesdk", EntryPoint="Invitation_CreateRequest")]
	private static extern IntPtr Invitation_CreateRequest(msdk_NetworkId p_networkId, IntPtr p_title, IntPtr p_message);

	/// <summary>
	/// Add a recipient in the request.
	/// </summary>
	/// <param name="p_request">P_request.</param>
	/// <param name="p_recipient">P_recipient.</param>
	[DllImport("mobilesdk", EntryPoint = "Invitation_AddRecipient")]
	private static extern void Invitation_AddRecipient(IntPtr p_request, IntPtr p_recipient);

	/// <summary>
	/// Adds extra data in the request.
	/// </summary>
	/// <param name="p_request">P_request.</param>
	/// <param name="p_key">P_key.</param>
	/// <param name="p_value">P_value.</param>
	[DllImport ("mobilesdk", EntryPoint="Invitation_AddExtraData")]
    private static extern void Invitation_AddExtraData(IntPtr p_request, IntPtr p_key, IntPtr p_value);

    /// <summary>
    /// This attaches one object id with its action type to a request built by
    /// Invitation_CreateRequest. It only has an effect when called before
    /// Invitation_CallSendRequest on that same request pointer.
    /// </summary>
    [DllImport("mobilesdk", EntryPoint = "Invitation_AddObject")]
    private static extern void Invitation_AddObject(IntPtr p_request, msdk_InvitationActionType p_actionType, IntPtr p_objectId);

	/// <summary>
	/// Sends the invitation Request
	/// </summary>
	/// <param name="p_request">P_request.</param>
	[DllImport ("mobilesdk", EntryPoint="Invitation_CallSendRequest")]
	private static extern void Invitation_CallSendRequest(IntPtr p_request);

	/// <summary>
	/// Status of communication.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_StatusSendRequest")]
	public static extern msdk_Status Invitation_StatusSendRequest();

	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ResultSendRequest")]
	private static extern IntPtr Invitation_ResultSendRequest();

	/// <summary>
	/// Release Request Result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ReleaseSendRequest")]
	public static extern void Invitation_ReleaseSendRequest();

	/// <summary>
	/// Get List of Requests the user has received.
	/// </summary>
	/// <param name="p_networkId">P_network identifier.</param>
	[DllImport ("mobilesdk", EntryPoint="Invitation_CallGetRequests")]
	public static extern void Invitation_CallGetRequests(msdk_NetworkId p_networkId);

	/// <summary>
	/// Status of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_StatusGetRequests")]
	public static extern msdk_Status Invitation_StatusGetRequests(msdk_NetworkId p_networkId);

	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ResultGetRequests")]
	private static extern IntPtr Invitation_ResultGetRequests(msdk_NetworkId p_networkId);

	/// <summary>
	/// Release Result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ReleaseGetRequests")]
	public static extern void Invitation_ReleaseGetRequests(msdk_NetworkId p_networkId);

	/// <summary>
	/// Delete the request which is in the p_requestId from the network in p_networkId.
	/// </summary>
	/// <param name="p_networkId">P_network identifier.</param>
	/// <param name="p_requestId">P_request identifier.</param>
	[DllImport ("mobilesdk", EntryPoint="Invitation_CallDeleteRequest")]
	[return: MarshalAs (UnmanagedType.I1)]
	private static extern char Invitation_CallDeleteRequest(msdk_NetworkId p_networkId, 
	                                                        IntPtr p_requestId);

	/// <summary>
	/// Status of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_StatusDeleteRequest")]
	public static extern msdk_Status Invitation_StatusDeleteRequest([MarshalAs (UnmanagedType.I1)] char p_requestId);

	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ResultDeleteRequest")]
	public static extern msdk_Result Invitation_ResultDeleteRequest([MarshalAs (UnmanagedType.I1)] char p_requestId);

	/// <summary>
	/// Release Result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Invitation_ReleaseDeleteRequest")]
	public static extern void Invitation_ReleaseDeleteRequest([MarshalAs (UnmanagedType.I1)] char p_requestId);

#endregion

#region WALL
	
	/// <summary>
	/// Publish a message on the wall.
	/// </summary>
	/// <returns>MSDK_TRUE if the call was successful, <c>MSDK_FALSE</c> otherwise</returns>
	/// <param name="p_message">Message.</param>
	[DllImport ("mobilesdk", EntryPoint = "Wall_CallPublish")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Wall_CallPublish(IntPtr p_message);

	/// <summary>
	/// Gets the status of the communication.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Wall_StatusPublish")]
	public static extern msdk_Status Wall_StatusPublish();

	/// <summary>
	/// Gets the result of the communication.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Wall_ResultPublish")]
	public static extern msdk_Result Wall_ResultPublish();

	/// <summary>
	/// Releases the memory used by functions.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Wall_ReleasePublish")]
	public static extern void Wall_ReleasePublish();

	/// <summary>
	/// Open the wall
	/// </summary>
	/// <param name="p_networkId">Network_id.</param>
	/// <param name="p_wallId">Should be always nil for a normal profile wall</param>
	[DllImport ("mobilesdk", EntryPoint="Wall_Open")]
	private static extern void Wall_Open(msdk_NetworkId p_networkId, IntPtr p_wallId);

	/// <summary>
	/// Like the current page.
	/// </summary>
	/// <param name="network">Network.</param>
	/// <param name="like_id">Like identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "Wall_CallIsLiked")]
	private static extern void Wall_CallIsLiked(msdk_NetworkId p_networkId, IntPtr p_wallId); 

	/// <summary>
	/// Status of communication.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Wall_StatusIsLiked")]
	public static extern msdk_Status Wall_StatusIsLiked(msdk_NetworkId p_networkId); 

	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Wall_ResultIsLiked")]
	public static extern msdk_Result Wall_ResultIsLiked(msdk_NetworkId p_networkId); 


	/// <summary>
	/// Releases the like.<remarks>To be called after Wall_ResultIsLiked</remarks>
	/// </summary>
	/// <param name="p_networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Wall_ReleaseIsLiked")]
	public static extern void Wall_ReleaseIsLiked(msdk_NetworkId p_networkId);
#endregion


#region PREFERENCES

	/// <summary>
	/// Key and default go in as unmanaged string pointers, and the value comes back as a pointer
	/// that the marshaller will not free. Copy it with Marshal.PtrToStringAnsi before the next
	/// preferences call, since its lifetime is not managed here.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_GetString")]
	private static extern IntPtr GamePreferences_GetString(IntPtr p_key, IntPtr p_default);
	
	/// <summary>
	/// Key and default are marshalled as 32-bit signed integers both ways, so the full int range
	/// passes through unchanged.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_GetInt")]
	[return: MarshalAs(UnmanagedType.I4)]
	private static extern int GamePreferences_GetInt(IntPtr p_key, [MarshalAs(UnmanagedType.I4)] int p_default);

	/// <summary>
	/// The value is marshalled as R4, a 32-bit float, both ways. A double stored elsewhere loses
	/// precision when it goes through here.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_GetFloat")]
	[return: MarshalAs(UnmanagedType.R4)]
	internal static extern float GamePreferences_GetFloat(IntPtr p_key, [MarshalAs(UnmanagedType.R4)] float p_default);

	/// <summary>
	/// The value pointer must hold a null-terminated string valid for the duration of the call.
	/// Pair a batch of updates with GamePreferences_Flush.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_UpdateString")]
	private static extern void GamePreferences_UpdateString(IntPtr p_key, IntPtr p_value);
	
	/// <summary>
	/// The value goes as a 32-bit signed integer. Read it back with GamePreferences_GetInt, not
	/// GetFloat, under the same key.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_UpdateInt")]
	private static extern void GamePreferences_UpdateInt(IntPtr p_key, [MarshalAs(UnmanagedType.I4)] int p_value);

	/// <summary>
	/// The value goes as a 32-bit float. Read it back with GamePreferences_GetFloat under the same
	/// key.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_UpdateFloat")]
	internal static extern void GamePreferences_UpdateFloat(IntPtr p_key, [MarshalAs(UnmanagedType.R4)] float p_value);

	/// <summary>
	/// The key is a native string pointer. Reading the key again afterwards goes through the Get
	/// call with its default argument.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_DeleteKey")]
	private static extern void GamePreferences_DeleteKey(IntPtr p_key);
	
	/// <summary>
	/// This is the only preferences call without a key. It takes no arguments and returns nothing,
	/// so a failed write is not reported here.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="GamePreferences_Flush")]
	public static extern void GamePreferences_Flush();

#endregion

#region HOUSTONKEYS

	/// <summary>
	/// The key goes in as an unmanaged string pointer and the value comes back as a raw pointer.
	/// Returning IntPtr keeps the marshaller from freeing native memory it did not allocate.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "HoustonKeys_Get")]
	private static extern IntPtr HoustonKeys_Get (IntPtr p_key);

#endregion
	#region DEVICE
	
	/// <summary>
	/// Devices the U.
	/// </summary>
	/// <returns>The U.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceUID")]
	private static extern IntPtr DeviceUID();

	/// <summary>
	/// Devices the time.
	/// </summary>
	/// <returns>The time.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceTime")]
	[return: MarshalAs(UnmanagedType.U4)]
	public static extern uint DeviceTime();

	/// <summary>
	/// Devices the date time.
	/// </summary>
	/// <returns>The date time.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceDateTime")]
	private static extern IntPtr DeviceDateTime();
	
	/// <summary>
	/// Devices the timezone.
	/// </summary>
	/// <returns>The timezone.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceTimezone")]
	private static extern IntPtr DeviceTimezone();

	/// <summary>
	/// Devices the country.
	/// </summary>
	/// <returns>The country.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceCountry")]
	private static extern IntPtr DeviceCountry();

	/// <summary>
	/// The struct is returned by value, so msdk_LocationInfo must match the native layout exactly
	/// in field order, types and packing. Any change to that struct on either side corrupts every
	/// field read from this call.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "DeviceGPSLocation")]
	public static extern msdk_LocationInfo DeviceGPSLocation();
	
	/// <summary>
	/// Devices the language.
	/// </summary>
	/// <returns>The language.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceLanguage")]
	private static extern IntPtr DeviceLanguage();

	/// <summary>
	/// Devices the MC.
	/// </summary>
	/// <returns>The MC.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceMCC")]
	private static extern IntPtr DeviceMCC();

	/// <summary>
	/// Devices the MN.
	/// </summary>
	/// <returns>The MN.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DeviceMNC")]
	private static extern IntPtr DeviceMNC();

	/// <summary>
	/// Returns the path to the folder where game data is stored.
	/// </summary>
	/// <returns>The public game data folder.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DevicePublicGameDataFolder")]
	private static extern IntPtr DevicePublicGameDataFolder();

	/// <summary>
	/// Returns the path to the folder where data generated by user is stored.
	/// </summary>
	/// <returns>The public user data folder.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DevicePublicUserDataFolder")]
	private static extern IntPtr DevicePublicUserDataFolder();

	/// <summary>
	/// Returns the path to the folder where preferences are stored.
	/// </summary>
	/// <returns>The private user data folder.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DevicePrivateUserDataFolder")]
	private static extern IntPtr DevicePrivateUserDataFolder();

	/// <summary>
	/// Returns the path to the public folder where ask/download/process/unzip files are stored.
	/// </summary>
	/// <returns>The public cache folder.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DevicePublicCacheFolder")]
	private static extern IntPtr DevicePublicCacheFolder();

	/// <summary>
	/// Returns the path to the private folder where ask/download/process/unzip files are stored.
	/// </summary>
	/// <returns>The private cache folder.</returns>
	[DllImport ("mobilesdk", EntryPoint = "DevicePrivateCacheFolder")]
	private static extern IntPtr DevicePrivateCacheFolder();

    /// <summary>
    /// Returns wether the device is a Tv or a GamePad/joystick console (Android TV)
    /// </summary>
    [DllImport("mobilesdk", EntryPoint = "DeviceIsTv")]
    private static extern char DeviceIsTv();
#endregion
#region STORE

#region PRIMARY
	
	/// <summary>
	/// Start an initialization of the primary store.
	/// Must be call first.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_CallInit")]
	public static extern void Store_CallInit();

	/// <summary>
	/// Check the current status of the initialization.
	/// </summary>
	/// <returns>The init status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_StatusInit")]
	public static extern msdk_Status Store_StatusInit();

	/// <summary>
	/// Gets the result of the initialization.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_ResultInit")]
	public static extern msdk_Result Store_ResultInit();

	/// <summary>
	/// Release all the Initialization.
	/// To be called once you don't need the object or its data anymore
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_Release")]
	public static extern void Store_Release();

	/// <summary>
	/// Get a structure containing all primary store information.
	/// </summary>
	/// <returns>The store.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetPrimaryStore")]
	internal static extern IntPtr Store_GetPrimaryStore();

	/// <summary>
	/// Get a structure containing all transactions information.
	/// </summary>
	/// <returns>The resumed transactions.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetResumedTransactions")]
	private static extern IntPtr Store_GetResumedTransactions();

	/// <summary>
	/// Release resumed transactions structure.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_ReleaseResumedTransactions")]
	public static extern void Store_ReleaseResumedTransactions();

	/// <summary>
	/// Clears all the transactions remaining unfinished from previous game session.
	/// To be called from the game code when offline mode is enabled
	/// </summary>
	/// <param name="p_vallaraTransactionId">Store item.</param>
	[DllImport("mobilesdk", EntryPoint="Store_ClearResumedTransaction")]
	private static extern void Store_ClearResumedTransaction(IntPtr p_vallaraTransactionId);

#endregion

#region SECONDARY 

	/// <summary>
	/// Get a structure containing all secondary store information.
	/// </summary>
	/// <returns>The store.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetSecondaryStore")]
	private static extern IntPtr Store_GetSecondaryStore();

	/// <summary>
	/// Gets the items owned by the game.
	/// </summary>
	/// <returns>The items.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetGameItems")]
	private static extern IntPtr Store_GetGameItems();
	
	/// <summary>
	/// Gets the items owned by the user.
	/// </summary>
	/// <returns>The items.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetUserItems")]
	private static extern IntPtr Store_GetUserItems();

	/// <summary>
	/// Gets the amount of the items.
	/// </summary>
	/// <returns>The amount.</returns>
	/// <param name="item">Item.</param>
	[DllImport ("mobilesdk", EntryPoint = "Store_GetItemAmount")]
	[return: MarshalAs(UnmanagedType.U4)]
	private static extern Int32 Store_GetItemAmount(IntPtr p_item);

	/// <summary>
	/// Credits an item within the secondary store.
	/// </summary>
	/// <param name="p_item">Item.</param>
	[DllImport("mobilesdk", EntryPoint="Store_CreditItem")]
	private static extern void Store_CreditItem(IntPtr p_item);

	/// <summary>
	/// Consumes an item from the secondary store.
	/// </summary>
	/// <param name="p_item">Item.</param>
	[DllImport("mobilesdk", EntryPoint="Store_ConsumeItem")]
	private static extern void Store_ConsumeItem(IntPtr p_item);
	
	/// <summary>
	/// Start the process of automatically refreshing the primary store.
	/// </summary>
	/// <param name="p_requestId">Request identifier</param>
	[DllImport("mobilesdk", EntryPoint="Store_ActivateAutoRefresh")]
	private static extern void Store_ActivateAutoRefresh([MarshalAs (UnmanagedType.I1)] char p_requestId);
#endregion

#region PURCHASE

	/// <summary>
	/// Calls the buy primary item.
	/// </summary>
	/// <param name="p_item">Item.</param>
	[DllImport ("mobilesdk", EntryPoint = "Store_CallBuyPrimaryItem")]
	private static extern void Store_CallBuyPrimaryItem(IntPtr p_item);

	/// <summary>
	/// Gets the purchase status.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_StatusBuyPrimaryItem")]
	private static extern msdk_Status Store_StatusBuyPrimaryItem (IntPtr p_item);

	/// <summary>
	/// Gets the purchase result.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_ResultBuyPrimaryItem")]
	private static extern msdk_PrimaryPurchaseResult Store_ResultBuyPrimaryItem (IntPtr p_item);

	/// <summary>
	/// Releases the purchase.
	/// </summary>
	/// <param name="item">Item.</param>
	[DllImport ("mobilesdk", EntryPoint = "Store_ReleaseBuyPrimaryItem")]
	private static extern void Store_ReleaseBuyPrimaryItem (IntPtr p_item);

	/// <summary>
	/// Buys the item and give its ID as a result
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="item">Item.</param>
	[DllImport ("mobilesdk", EntryPoint="Store_BuySecondaryItem")]
	private static extern IntPtr Store_BuySecondaryItem(IntPtr p_item);

	/// <summary>
	/// Requests the primary store to buy an item but filling a fake transaction for tracking purpose
	/// </summary>
	/// <param name="p_requestName">Request name.</param>
	[DllImport("mobilesdk", EntryPoint="Store_PrimaryStoreRequest")]
	private static extern IntPtr Store_PrimaryStoreRequest(IntPtr p_requestName);

	/// <summary>
	/// Requests the secondary store to buy an item
	/// </summary>
	/// <param name="p_requestName">Request name.</param>
	[DllImport("mobilesdk", EntryPoint="Store_SecondaryStoreRequest")]
	private static extern IntPtr Store_SecondaryStoreRequest(IntPtr p_requestName);

#endregion
#region RESTORE

	/// <summary>
	/// Restore secondary items in the primary store.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_CallRestoreItems")]
	public static extern void Store_CallRestoreItems();

	/// <summary>
	/// Status of restauration.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_StatusRestoreItems")]
	public static extern msdk_Status Store_StatusRestoreItems();

	/// <summary>
	/// Gets the restoration result.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_ResultRestoreItems")]
	public static extern msdk_Result Store_ResultRestoreItems();

	/// <summary>
	/// Release the restore result.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_ReleaseRestoreItems")]
	public static extern void Store_ReleaseRestoreItems();

	/// <summary>
	/// Restore all the items in the secondary store
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_RestoreSecondaryItems")]
	private static extern IntPtr Store_RestoreSecondaryItems();

	/// <summary>
	/// Release the restore of the secondary items.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_ReleaseRestoreSecondaryItems")]
	private static extern void Store_ReleaseRestoreSecondaryItems();

#endregion

#region USER

	/// <summary>
	/// Exports the items owned by the user.
	/// </summary>
	/// <returns>The user items.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Store_ExportUserItems")]
	private static extern IntPtr Store_ExportUserItems();

	/// <summary>
	/// Imports the user items.
	/// </summary>
	/// <returns><c>true</c>, if user items was imported, <c>false</c> otherwise.</returns>
	/// <param name="dump">Dump.</param>
	/// <param name="p_size">Size.</param>
	[DllImport ("mobilesdk", EntryPoint = "Store_ImportUserItems")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Store_ImportUserItems(IntPtr dump, [MarshalAs(UnmanagedType.U4)] UInt32 p_size);

#endregion
	
#region REFRESH CALLBACKS
	/// <summary>
	/// refreshCallback
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Store_RegisterRefreshCallbackUnity")]
	private static extern void Store_RegisterRefreshCallbackUnity (long refreshStorePointer);
#endregion
	
#endregion //FINSTORE
	
#region IAPMANAGER

#region GLOBAL
	/// <summary>
	/// This sets up a product structure in place at p_product, so the caller provides memory of the
	/// native struct's size. Every block set up here is later passed once to IAPProduct_Destroy.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPProduct_Init")]
	private static extern void IAPProduct_Init (IntPtr p_product);

	/// <summary>
	/// Call this once for each IAPProduct_Init on the same pointer. After it, the pointer is no
	/// longer passed to IAPProduct calls.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPProduct_Destroy")]
	private static extern void IAPProduct_Destroy (IntPtr product);
#endregion
	
#region INIT
	/// <summary>
	/// Starts the manager initialization
	/// </summary>
	/// <param name="products">Products.</param>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallInit")]
	public static extern void IAPManager_CallInit(IntPtr products);
	
	/// <summary>
	/// Checks the initialization status
	/// </summary>
	/// <returns>
	/// The init status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusInit")]
	public static extern msdk_Status IAPManager_StatusInit();
	
	/// <summary>
	/// Results the init.
	/// </summary>
	/// <returns>
	/// The init result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultInit")]
	public static extern msdk_Result IAPManager_ResultInit();
	
	/// <summary>
	/// Releases the init.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseInit")]
	public static extern void IAPManager_ReleaseInit();
	
	/// <summary>
	/// Checks if init is Done
	/// </summary>
	/// <returns><c>true</c>, if it's Done or <c>false</c> otherwise</returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_IsInit")]
	private static extern char IAPManager_IsInit();
	
	/// <summary>
	/// Gets the known product map as IntPtr
	/// </summary>
	/// <returns>
	/// The known product map.
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_GetKnownProductMap")]
	private static extern IntPtr IAPManager_GetKnownProductMap();
#endregion

#region BUY
	/// <summary>
	/// Calls the buy using product Identifier
	/// </summary>
	/// <param name="productId">
	/// Product identifier
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallBuyUsingProductId")]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static extern char IAPManager_CallBuyUsingProductId(IntPtr productId);
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>
	/// The result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultBuyUsingProductId")]
	internal static extern IntPtr IAPManager_ResultBuyUsingProductId([MarshalAs(UnmanagedType.I1)] char requestId);

	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>
	/// The status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusBuyUsingProductId")]
	public static extern msdk_Status IAPManager_StatusBuyUsingProductId([MarshalAs(UnmanagedType.I1)] char requestId);

	/// <summary>
	/// Releases communication Result
	/// </summary>
	/// <returns>
	/// The to be called before Calling a new request
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseBuyUsingProductId")]
	public static extern void IAPManager_ReleaseBuyUsingProductId([MarshalAs(UnmanagedType.I1)] char requestId);
#endregion

#region CONSUME
	/// <summary>
	/// Calls the consume using product Identifier
	/// </summary>
	/// <param name="productId">
	/// Product identifier
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallConsumeProduct")]
	[return: MarshalAs(UnmanagedType.I1)]
	internal static extern char IAPManager_CallConsumeProduct(IntPtr productId);
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>
	/// The result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultConsumeProduct")]
	private static extern IntPtr IAPManager_ResultConsumeProduct([MarshalAs(UnmanagedType.I1)] char requestId);
	
	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>
	/// The status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusConsumeProduct")]
	public static extern msdk_Status IAPManager_StatusConsumeProduct([MarshalAs(UnmanagedType.I1)] char requestId);
	
	/// <summary>
	/// Releases the Result
	/// </summary>
	/// <returns>
	/// The to be called before Calling a new request
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseConsumeProduct")]
	public static extern void IAPManager_ReleaseConsumeProduct([MarshalAs(UnmanagedType.I1)] char requestId);
#endregion

#region RESTORE
	/// <summary>
	/// Calls the restore purchases
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallRestorePurchase")]
	public static extern void IAPManager_CallRestorePurchase();
	
	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>
	/// The restore purchases status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusRestorePurchase")]
	public static extern msdk_Status IAPManager_StatusRestorePurchase();
	
	/// <summary>
	/// Results the restore purchases
	/// </summary>
	/// <returns>
	/// The restore purchases result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultRestorePurchase")]
	public static extern msdk_Result IAPManager_ResultRestorePurchase();
	
	/// <summary>
	/// Releases the communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseRestorePurchase")]
	public static extern void IAPManager_ReleaseRestorePurchase();
#endregion
#endregion //endIAPManager
	
#region IAPMANAGER_ANDROID
	
#region BUY
	/// <summary>
	/// Calls the buy using pack
	/// </summary>
	/// <param name="productId">
	/// Product identifier
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallBuyPack")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char IAPManager_CallBuyPack(IntPtr productId);
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>
	/// The result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultBuyPack")]
	private static extern IntPtr IAPManager_ResultBuyPack();
	
	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>
	/// The status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusBuyPack")]
	public static extern msdk_Status IAPManager_StatusBuyPack();

	/// <summary>
	/// Releases the communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseBuyPack")]
	public static extern void IAPManager_ReleaseBuyPack();
#endregion

#region VALIDATE
	/// <summary>
	/// Validates the receipt.
	/// </summary>
	/// <returns>
	/// MSDK_TRUE if the call was successful, <c>MSDK_FALSE</c> otherwise
	/// </returns>
	/// <param name='p_receipt'>
	/// receipt.
	/// </param>
	/// <param name='p_productIdentifier'>
	/// product identifier.
	/// </param>
	/// <param name='p_formattedPrice'>
	/// formatted price.
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallValidateReceipt")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char IAPManager_CallValidateReceipt (IntPtr p_receipt, 
	                                                           IntPtr p_productIdentifier, 
	                                                           IntPtr p_formattedPrice);
	
	/// <summary>
	/// Status of process
	/// </summary>
	/// <returns>
	/// The status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusValidateReceipt")]
	private static extern msdk_Status IAPManager_StatusValidateReceipt ([MarshalAs(UnmanagedType.I1)] char p_requestId);
	
	/// <summary>
	/// Result of process
	/// </summary>
	/// <returns>
	/// The result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultValidateReceipt")]
	private static extern IntPtr IAPManager_ResultValidateReceipt ([MarshalAs(UnmanagedType.I1)] char p_requestId);
	
	/// <summary>
	/// Releases the process
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseValidateReceipt")]
	private static extern void IAPManager_ReleaseValidateReceipt([MarshalAs(UnmanagedType.I1)] char p_requestId);
#endregion
	
#region RESTORE
	/// <summary>
	/// Calls the restore packs
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_CallRestorePacks")]
	public static extern void IAPManager_CallRestorePacks();
	
	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>
	/// The status
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_StatusRestorePacks")]
	public static extern msdk_Status IAPManager_StatusRestorePacks();
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>
	/// The restore result
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ResultRestorePacks")]
	private static extern IntPtr IAPManager_ResultRestorePacks();
	
	/// <summary>
	/// Releases the restore result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_ReleaseRestorePacks")]
	public static extern void IAPManager_ReleaseRestorePacks();
#endregion
#endregion //endAndroid
	
#region IAPMANAGER_SAMSUNGAPPS
	/// <summary>
	/// Redirects to the SamsungApps AppStore
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "IAPManager_SamsungApps_IapRedirection")]
	public static extern void IAPManager_SamsungApps_IapRedirection();
#endregion //endSamsungApps
	
#region NOTIFICATION

	/// <summary>
	/// The long carries a function pointer, so it is wide enough on both 32-bit and 64-bit devices.
	/// The delegate behind it stays in notificationCallback so the pointer remains valid.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_DefinePointer")]
	private static extern void Notification_DefinePointer (long notificationPointer);

	/// <summary>
	/// Register for Push Notification
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_RegisterForPush")]
	public static extern void Notification_RegisterForPush();
	
	/// <summary>
	/// This is separate from Notification_RegisterForPush. It takes no arguments and reports
	/// nothing back.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_Register")]
	public static extern void Notification_Register();

    /// <summary>
    /// The answer comes back as a one-byte char. Compare it with MSDK_TRUE instead of casting it to
    /// bool.
    /// </summary>
    [DllImport("mobilesdk", EntryPoint = "Notification_IsRegisteredForPush")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern char Notification_IsRegisteredForPush();

	/// <summary>
	/// Creates a New local Notification
	/// </summary>
	/// <returns>The local</returns>
	[DllImport ("mobilesdk", EntryPoint = "Notification_CreateLocal")]
	public static extern IntPtr Notification_CreateLocal();

	/// <summary>
	/// Releases the local Notification
	/// </summary>
	/// <param name="notification">The local Notification</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_ReleaseLocal")]
	public static extern void Notification_ReleaseLocal(IntPtr p_ln);
	
	/// <summary>
	/// Sets the fire date.
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="date">The fire date as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetFireDate")]
	public static extern void Notification_SetFireDate(IntPtr p_ln, IntPtr p_date);

	/// <summary>
	/// Sets the fire time.
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="seconds">The fire time as a timespan in seconds</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetFireTime")]
	public static extern void Notification_SetFireTime(IntPtr p_ln, [MarshalAs(UnmanagedType.U4)]uint p_seconds);

	/// <summary>
	/// Recursive calls at the given unit interval
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="cu">Calendar unit</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetRepeatInterval")]
	public static extern void Notification_SetRepeatInterval(IntPtr p_ln, msdk_CalendarUnit p_cu);

	/// <summary>
	/// Sets the Notification quicklaunch icon
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="icon">The icon name as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetIcon")]
	public static extern void Notification_SetIcon(IntPtr p_ln, IntPtr p_icon);

	/// <summary>
	/// Sets the Notification body.
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="body">Notification body as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetBody")]
	public static extern void Notification_SetBody(IntPtr p_ln, IntPtr p_body);

	/// <summary>
	/// Sets the Notification sound.
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="body">Sound name as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetSound")]
	public static extern void Notification_SetSound(IntPtr p_ln, IntPtr p_soundName);

	/// <summary>
	/// Pass MSDK_TRUE or MSDK_FALSE as the flag. The notification pointer is one from
	/// Notification_CreateLocal that has not yet been released.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetIsDisplayed")]
	public static extern void Notification_SetIsDisplayed(IntPtr p_ln, [MarshalAs(UnmanagedType.U1)]char p_isDisplayed);

	/// <summary>
	/// Sets the Notification title
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="title">Notification title as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetTitle")]
	public static extern void Notification_SetTitle(IntPtr p_ln, IntPtr p_title);
	
	/// <summary>
	/// This sets the ticker text, not the title, even though the parameter is named p_title.
	/// Notification_SetTitle is the call for the title.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_SetTicker")]
	public static extern void Notification_SetTicker(IntPtr p_ln, IntPtr p_title);
	
	/// <summary>
	/// Adds a key-value pair to the notification
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	/// <param name="key">Notification's key as a string</param>
	/// <param name="value">Notification's value as a string</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_AddKeyValue")]
	public static extern void Notification_AddKeyValue(IntPtr p_ln, IntPtr p_key, IntPtr p_value);

	/// <summary>
	/// Schedules the Local Notification
	/// The Scheduled Local Notifications remain after reboot
	/// </summary>
	/// <param name="notification">The Local Notification</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_ScheduleLocal")]
	public static extern void Notification_ScheduleLocal(IntPtr p_ln);
	
	/// <summary>
	/// Gets the scheculed Notifications
	/// </summary>
	/// <returns>
	/// Scheduled Notifications
	/// </returns>
	[DllImport ("mobilesdk", EntryPoint = "Notification_GetScheculed")]
	public static extern IntPtr Notification_GetScheculed();

	/// <summary>
	/// Cancels the local Notification
	/// </summary>
	/// <param name="notification">The local Notification</param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_CancelLocal")]
	public static extern void Notification_CancelLocal(IntPtr p_ln);

	/// <summary>
	/// Cancels all local Notifications
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Notification_CancelAllLocals")]
	public static extern void Notification_CancelAllLocals();

	/// <summary>
	/// Gets the local Notification's title
	/// </summary>
	/// <returns>
	/// The local Notification's title
	/// </returns>
	/// <param name='notification'>
	/// notification.
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_GetTitle")]
	public static extern IntPtr Notification_GetTitle(IntPtr p_ln);

	/// <summary>
	/// Gets the local Notification's custom value of a given key
	/// </summary>
	/// <returns>
	/// The custom value
	/// </returns>
	/// <param name='notification'>
	/// notification.
	/// </param>
	/// <param name='key'>
	/// key.
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_GetCustomValue")]
	public static extern IntPtr Notification_GetCustomValue(IntPtr p_ln, IntPtr p_key);

	/// <summary>
	/// Gets the local Notification's schedualed time
	/// </summary>
	/// <returns>
	/// The date
	/// </returns>
	/// <param name='notification'>
	/// notification.
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_GetDate")]
	public static extern IntPtr Notification_GetDate(IntPtr p_ln);

	/// <summary>
	/// Gets the local Notification's body
	/// </summary>
	/// <returns>
	/// The local Notification's body
	/// </returns>
	/// <param name='notification'>
	/// notification.
	/// </param>
	[DllImport ("mobilesdk", EntryPoint = "Notification_GetBody")]
	public static extern IntPtr Notification_GetBody(IntPtr p_ln);

#endregion //endNotification

#region ACHIEVEMENT

#region UPDATE
	/// <summary>
	/// Updates the achievement.
	/// </summary>
	/// <param name="p_achievement">Achievement.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_CallUpdateAchievement")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Achievement_CallUpdateAchievement (IntPtr p_achievement);
	
	/// <summary>
	/// Gets the achievement update status.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_StatusUpdateAchievement")]
	public static extern msdk_Status Achievement_StatusUpdateAchievement ([MarshalAs(UnmanagedType.I1)] char p_requestId);
	
	/// <summary>
	/// Gets the achievement update result.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ResultUpdateAchievement")]
	public static extern msdk_Result Achievement_ResultUpdateAchievement ([MarshalAs(UnmanagedType.I1)] char p_requestId);
	
	/// <summary>
	/// Releases the achievement update.
	/// </summary>
	/// <param name="p_requestId">Achievement.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ReleaseUpdateAchievement")]
	public static extern void Achievement_ReleaseUpdateAchievement ([MarshalAs(UnmanagedType.I1)] char p_requestId);
#endregion

#region RESET
	/// <summary>
	/// Resets the achievements.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ResetAchievements")]
	public static extern void Achievement_ResetAchievements (msdk_NetworkId p_networkId);
#endregion

#region USER
	/// <summary>
	/// Gets the user's achievements.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_CallUserAchievements")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern void Achievement_CallUserAchievements (msdk_NetworkId p_networkId);		
#endregion

#region GAME
	/// <summary>
	/// Gets the game achievements.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_CallGameAchievements")]
	public static extern void Achievement_CallGameAchievements (msdk_NetworkId p_networkId);
#endregion

#region FRIENDS
	/// <summary>
	/// Gets the friends achievements.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_CallFriendsAchievements")]
	private static extern void Achievement_CallFriendsAchievements (msdk_NetworkId p_networkId, IntPtr p_userInfo);	
#endregion

#region RESULT
	/// <summary>
	/// Gets the achievements status.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_StatusAchievements")]
	public static extern msdk_Status Achievement_StatusAchievements (msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Gets the achievements result.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ResultAchievements")]
	private static extern IntPtr Achievement_ResultAchievements (msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Releases the achievements.
	/// </summary>
	/// <param name="networkId">Achievement.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ReleaseAchievements")]
	public static extern void Achievement_ReleaseAchievements (msdk_NetworkId p_networkId);
#endregion
	
#region NATIVE
	/// <summary>
	/// Shows the native interface.
	/// </summary>
	/// <returns>The native interface.</returns>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ShowNativeInterface")]
	public static extern msdk_Result Achievement_ShowNativeInterface (msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Call the native interface.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_CallNativeInterface")]
	public static extern void Achievement_CallNativeInterface (msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Gets the native interface call status.
	/// </summary>
	/// <returns>The native interface status.</returns>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_StatusNativeInterface")]
	public static extern msdk_Status Achievement_StatusNativeInterface (msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Gets the native interface call result.
	/// </summary>
	/// <returns>The native interface result.</returns>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ResultNativeInterface")]
	public static extern msdk_Result Achievement_ResultNativeInterface (msdk_NetworkId p_networkId);

	/// <summary>
	/// Releases the native interface.
	/// </summary>
	/// <param name="networkId">Network_id.</param>
	[DllImport ("mobilesdk", EntryPoint = "Achievement_ReleaseNativeInterface")]
	public static extern void Achievement_ReleaseNativeInterface (msdk_NetworkId p_networkId);
#endregion

#region BANNER
	/// <summary>
	///     @startuml
	///     class Message
	///     note left: Display the completion percentage above the message.
	///     @enduml 
	///
	///  Show or hide the banner informing about the completion percentage of the achievements
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Achievement_ShowCompletionBanner")]
	public static extern void Achievement_ShowCompletionBanner ([MarshalAs(UnmanagedType.I1)] char p_isShown);
#endregion
#endregion

#region FRIENDLIST
	/// <summary>
	/// Gets the friendslist.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "FriendList_CallFriendsList")]
	public static extern void FriendList_CallFriendsList(msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Status of communication.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "FriendList_StatusFriendsList")]
	public static extern msdk_Status FriendList_StatusFriendsList(msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Result of communication
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "FriendList_ResultFriendsList")]
	private static extern IntPtr FriendList_ResultFriendsList(msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Release Result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "FriendList_ReleaseFriendsList")]
	public static extern void FriendList_ReleaseFriendsList(msdk_NetworkId p_networkId);
#endregion
#region LEADERBOARD

#region PUBLISH
	/// <summary>
	/// Publishs the score to leaderboard.
	/// </summary>
	/// <returns><c>MSDK_TRUE</c> if the call was successful, <c>MSDK_FALSE</c> otherwise.</returns>
	/// <param name="networkId">Identifier of the Network.</param>
	/// <param name="leaderBoardId">Leader board identifier.</param>
	/// <param name="score">Score.</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CallPublishScore")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Leaderboard_CallPublishScore (msdk_NetworkId p_networkId,
	                                                         IntPtr p_leaderBoardId,
	                                                         IntPtr p_value);

	/// <summary>
	/// Gets the player score status.
	/// </summary>
	/// <returns>Status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_StatusPublishScore")]
	public static extern msdk_Status Leaderboard_StatusPublishScore ([MarshalAs (UnmanagedType.U1)] char p_requestID);
	
	/// <summary>
	/// Gets the player score result.
	/// </summary>
	/// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ResultPublishScore")]
	public static extern msdk_Result Leaderboard_ResultPublishScore ([MarshalAs (UnmanagedType.U1)] char p_requestID);
	
	/// <summary>
	/// The player score result has been treated, releases it.
	/// </summary>
	/// <param name="networkId">Identifier of the Network.</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ReleasePublishScore")]
	public static extern void Leaderboard_ReleasePublishScore ([MarshalAs( UnmanagedType.I1)] char p_requestID);
#endregion

#region LIST
	/// <summary>
	/// Gets the scores list.
	/// </summary>
	/// <param name="networkId">Identifier of the Network.</param>
	/// <param name="leaderBoardId">Identifier of the Leaderboard.</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CallScoresList")]
	private static extern void Leaderboard_CallScoresList (msdk_NetworkId p_networkId, 
	                                                       msdk_RequestScope p_scope,
	                                                       IntPtr p_leaderBoardId,
	                                                       [MarshalAs(UnmanagedType.U4)] uint p_location,
	                                                       [MarshalAs(UnmanagedType.U4)] uint p_length,
	                                                       msdk_TimeScope p_timescope);
	
	/// <summary>
	/// Unlike Leaderboard_CallScoresList, this takes no start location, only a count in
	/// p_scoresNumber. The count is marshalled as a 32-bit unsigned value.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CallSurroundingScoresList")]
	private static extern void Leaderboard_CallSurroundingScoresList (msdk_NetworkId p_networkId, 
	                                                                   msdk_RequestScope p_scope,
	                                                                   IntPtr p_leaderBoardId, 
	                                                                   [MarshalAs(UnmanagedType.U4)] uint p_scoresNumber,
	                                                                   msdk_TimeScope p_timescope);
	
	/// <summary>
	/// Shows the network's native leaderboard UI.
	/// </summary>
	/// <returns>The result of the Leaderboard UI call.</returns>
	/// <param name="networkId">Identifier of the Network.</param>
	/// <param name="leaderboardId">Identifier of the Leaderboard.</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ShowNativeInterface")]
	private static extern msdk_Result Leaderboard_ShowNativeInterface (msdk_NetworkId p_networkId, IntPtr p_leaderboardId);
	
	/// <summary>
	/// The returned pointer is the score handle that Leaderboard_AddName, Leaderboard_AddGroup and
	/// Leaderboard_CallRegisterScore take. The value goes as a string pointer, not a number.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CreateScore")]
	private static extern IntPtr Leaderboard_CreateScore (msdk_NetworkId p_networkId, IntPtr p_leaderboardId, IntPtr p_value);
	
	/// <summary>
	/// This adds a display name to a score from Leaderboard_CreateScore. It only has an effect when
	/// called before Leaderboard_CallRegisterScore sends the score.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_AddName")]
	private static extern void Leaderboard_AddName (IntPtr p_score, IntPtr p_name);
	
	/// <summary>
	/// This adds a group to the score handle, and like AddName it belongs before the register call.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_AddGroup")]
	private static extern void Leaderboard_AddGroup (IntPtr p_score, IntPtr p_group);
	
	/// <summary>
	/// The returned byte is the request id that the register Status, Result and Release calls below
	/// take. Keep it until Release has been called.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CallRegisterScore")]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern char Leaderboard_CallRegisterScore (IntPtr p_score);
	
	/// <summary>
	/// Poll with the id returned by Leaderboard_CallRegisterScore. The result is only read once
	/// this reports it has arrived.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_StatusRegisterScore")]
	public static extern msdk_Status Leaderboard_StatusRegisterScore ([MarshalAs (UnmanagedType.I1)] char requestId);
	
	/// <summary>
	/// Read this only after the status for the same id shows the result arrived. An id from another
	/// request gives that request's result.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ResultRegisterScore")]
	public static extern msdk_Result Leaderboard_ResultRegisterScore ([MarshalAs (UnmanagedType.I1)] char requestId);
	
	/// <summary>
	/// Call this once per request id after reading the result, so the native slot for that id is
	/// freed.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ReleaseRegisterScore")]
	public static extern void Leaderboard_ReleaseRegisterScore ([MarshalAs (UnmanagedType.I1)] char p_requestId);
#endregion

#region RANK
	
	/// <summary>
	/// Call scores from selected leaderboard
	/// </summary>
	/// <param name="p_service">Service used to fetch scores</param>
	/// <param name="p_leaderBoardId">Leader board identifier</param>
	/// <param name="p_location">Location of first element to query</param>
	/// <param name="p_length">Number of score to query </param>
	/// <param name="p_options">Options combination ( qualifying - order) </param>
	[DllImport ("mobilesdk")]
	private static extern void Leaderboard_CallScores (msdk_NetworkId p_service, IntPtr p_leaderBoardId,
	                                                  [MarshalAs(UnmanagedType.U4)] int p_location,
	                                                  [MarshalAs(UnmanagedType.U4)] int p_length,
	                                                   msdk_LeaderboardOptions p_options);
	
	/// <summary>
	/// Call scores around user from selected leaderboard
	/// </summary>
	/// <param name="p_service">Service used to fetch scores</param>
	/// <param name="p_leaderBoardId">Leader board identifier</param>
	/// <param name="p_scoresNumber">Maximum number of score to query in unity client</param>
	/// <param name="p_options">Options combination ( qualifying - order) </param>
	[DllImport ("mobilesdk")]
	private static extern void Leaderboard_CallSurroundingScores (msdk_NetworkId p_service, IntPtr p_leaderBoardId,
	                                                              [MarshalAs(UnmanagedType.U4)] int p_scoresNumber,
	                                                              msdk_LeaderboardOptions p_options);
	
	/// <summary>
	/// Call scores from selected leaderboard
	/// </summary>
	/// <param name="p_service">Service used to fetch scores</param>
	/// <param name="p_leaderBoardId">Leader board identifier</param>
	/// <param name="players">list of wanted players identifier</param>
	/// <param name="p_options">Options combination ( qualifying - order)</param>
	[DllImport ("mobilesdk")]
	private static extern void Leaderboard_CallPlayersScores (msdk_NetworkId p_service,
	                                                          IntPtr p_leaderBoardId,
	                                                          IntPtr players, 
	                                                          msdk_LeaderboardOptions p_options);
	
	/// <summary>
	/// Gets the fetch scores status
	/// </summary>
	/// <param name="p_service">Service where fetch</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_StatusScores")]
	private static extern msdk_Status Leaderboard_StatusScores (msdk_NetworkId p_service);
	
	/// <summary>
	/// Gets the fetch scores result
	/// </summary>
	/// <param name="p_service">Service where fetch</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ResultScores")]
	private static extern IntPtr Leaderboard_ResultScores (msdk_NetworkId p_service);
	
	/// <summary>
	/// Call to be able to res-do a fetch
	/// </summary>
	/// <param name="p_service">Service where fetch</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ReleaseScores")]
	private static extern void Leaderboard_ReleaseScores (msdk_NetworkId p_service);
#endregion

#region ANALYTICS

	/// <summary>
	/// Call stats from selected leaderboard 
	/// </summary>
	/// <param name="leaderboardId">Leaderboard id.</param>
	/// <param name="type">Leaderboard type.</param>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_CallStats")]
	private static extern void Leaderboard_CallStats (IntPtr leaderboardId, msdk_LeaderboardStatType type);
	
	/// <summary>
	/// Gets the fetch stats status
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_StatusStats")]
	public static extern msdk_Status Leaderboard_StatusStats ();
	
	/// <summary>
	/// Gets the fetch stats result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ResultStats")]
	private static extern IntPtr Leaderboard_ResultStats ();
	
	/// <summary>
	/// Call to be able to res-do a fetch
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Leaderboard_ReleaseStats")]
	public static extern void Leaderboard_ReleaseStats ();
#endregion

#endregion

#region SOCIAL_CONNECTION	
	
#region GLOBAL

	/// <summary>
	/// Social Connection Activity on result
	/// </summary>
	/// <param name="p_requestCode">request code.</param>
	/// <param name="p_resultCode">result code.</param>
	/// <param name="p_data">activity data.</param>
	[DllImport ("mobilesdk", EntryPoint="SocialConnection_onActivityResult")]
	public static extern void SocialConnection_onActivityResult (
		[MarshalAs(UnmanagedType.I4)]int p_requestCode,
		[MarshalAs(UnmanagedType.I4)]int p_resultCode,
	    IntPtr p_data);
#endregion

#region CONNECT

	/// <summary>
	/// The connection state comes back as a one-byte char. Compare it with MSDK_TRUE, since a C#
	/// char holds two bytes.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_IsConnected")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern char SocialConnection_IsConnected(msdk_NetworkId p_networkId);
	
	/// <summary>
	/// Call Connect
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_CallConnect")]
	public static extern void SocialConnection_CallConnect(msdk_NetworkId p_networkId);

	/// <summary>
	/// Status Connect
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_StatusConnect")]
	public static extern msdk_Status SocialConnection_StatusConnect(msdk_NetworkId p_networkId);

	/// <summary>
	/// Result Connect
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_ResultConnect")]
	public static extern msdk_Result SocialConnection_ResultConnect(msdk_NetworkId p_networkId);

	/// <summary>
	/// Release Connect result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_ReleaseConnect")]
	public static extern void SocialConnection_ReleaseConnect(msdk_NetworkId p_networkId);

	/// <summary>
	/// Gets the user information.
	/// </summary>
	/// <returns>The user information.</returns>
	/// <param name="networkId">Network identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_GetMyInfo")]
	private static extern IntPtr SocialConnection_GetMyInfo(msdk_NetworkId p_networkId);

	/// <summary>
	/// Gets the user permissions.
	/// </summary>
	/// <returns>The user permissions.</returns>
	/// <param name="networkId">Network identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_GetUserPermissions")]
	private static extern IntPtr SocialConnection_GetUserPermissions(msdk_NetworkId p_networkId);

	/// <summary>
	/// Calls the Google autoconnect.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_CallAutoConnect")]
	public static extern void SocialConnection_CallAutoConnect();

	/// <summary>
	/// Gets the Google autoconnect status
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_StatusAutoConnect")]
	public static extern msdk_Status SocialConnection_StatusAutoConnect();

	/// <summary>
	/// Releases the Autoconnect
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_ReleaseAutoConnect")]
	public static extern void SocialConnection_ReleaseAutoConnect();
	
	/// <summary>
	/// Logout the specified network.
	/// </summary>
	/// <param name="networkId">Network identifier.</param>
	[DllImport ("mobilesdk", EntryPoint = "SocialConnection_Logout")]
	public static extern void SocialConnection_Logout(msdk_NetworkId p_networkId);
#endregion

#region GOOGLE

	/// <summary>
	/// Gets the token.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Google_CallGetToken")]
	public static extern void Google_CallGetToken();
	
	/// <summary>
	/// Return a boolean confirming if the token is available.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Google_IsTokenAvailable")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern char Google_IsTokenAvailable();
	
	/// <summary>
	/// Gets the token.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Google_GetToken")]
	private static extern IntPtr Google_GetToken();


	#endregion
	
#endregion // endSocialConnection
	
#region ANALYTICS

	/// <summary>
	/// With no EntryPoint the method name is the native symbol. p_isTimed has no MarshalAs, so it
	/// marshals under the default ANSI charset as a single byte, which matches the one-byte
	/// MSDK_TRUE and MSDK_FALSE flags.
	/// </summary>
	[DllImport ("mobilesdk")]
	private static extern void Analytics_TrackCustomEvent (IntPtr p_eventId, IntPtr p_keyValues, char p_isTimed);
	
	/// <summary>
	/// Ends the custom timed event.
	/// </summary>
	/// <param name="p_eventID">Event id.</param>
	/// <param name="p_keyValues">Key values.</param>
	[DllImport ("mobilesdk", EntryPoint = "Analytics_EndCustomTimedEvent")]
	private static extern void Analytics_EndCustomTimedEvent(IntPtr p_eventID, IntPtr p_keyValues);

	/// <summary>
	/// Add the param specified by p_param
	/// </summary>
	[DllImport("mobilesdk")]
	public static extern void Analytics_AddParamFbInt (MSDK_FACEBOOK_EVENT p_eventId, MSDK_FACEBOOK_PARAM p_param, [MarshalAs(UnmanagedType.I2)] short p_value);

	/// <summary>
	/// Sends the event specified by p_eventId
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern void Analytics_TrackFbEvent (MSDK_FACEBOOK_EVENT p_eventId);

	/// <summary>
	/// Sends event with value specified by p_eventId
	/// </summary>
	[DllImport ("mobilesdk")]
	public static extern void Analytics_TrackFbEventWithValue (MSDK_FACEBOOK_EVENT p_eventId, [MarshalAs(UnmanagedType.R4) ] float p_value);

	/// <summary>
	/// Add the param specified by p_param
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Analytics_AddParamFbString")]
	private static extern void Analytics_AddParamFbString(MSDK_FACEBOOK_EVENT p_eventId, MSDK_FACEBOOK_PARAM p_param, IntPtr p_value);
	 
	/// <summary>
	/// Method to activate the dna in the application
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Analytics_ActivateDNA")]
	public static extern void Analytics_ActivateDNA();

	/// <summary>
	/// This is the OnUAT counterpart of Analytics_ActivateDNA, with no arguments and no status
	/// returned.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Analytics_ActivateDNAOnUAT")]
	public static extern void Analytics_ActivateDNAOnUAT();

	/// <summary>
	/// Method to activate the dna in the application with a custom token
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Analytics_ActivateDNAWithCustomToken")]
	public static extern void Analytics_ActivateDNAWithCustomToken();
	/// <summary>
	/// Allow to set the token of your choice. 
	/// <remarks>Use this method only if you want to override the token set by login method</remarks>
	/// </summary>
	/// <param name="p_token">string representation of a valid token</param>
	[DllImport ("mobilesdk", EntryPoint="Analytics_SetDNAToken")]
	private static extern void Analytics_SetDNAToken(IntPtr p_token, msdk_VallaraServicesTokenType p_type);

    /// <summary>
    /// Add a mendatory parameter for the custom analytics start event.
    /// </summary>
    /// <param name="key">Parameter key.</param>
    /// <param name="value">Parameter value.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_AddDNAStartEventParameter")]
    private static extern void Analytics_AddDNAStartEventParameter(IntPtr key, IntPtr value);

    /// <summary>
    /// Add a parameter for a given custom analytics event.
    /// </summary>
    /// <param name="eventId">The ID of the event that need the parameter.</param>
    /// <param name="key">Parameter key.</param>
    /// <param name="value">Parameter value.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_AddEventParameter")]
    private static extern void Analytics_AddEventParameter(IntPtr eventId, IntPtr key, IntPtr value);

    /// <summary>
    /// Add an int parameter for a given custom analytics event.
    /// </summary>
    /// <param name="eventId">The ID of the event that need the parameter.</param>
    /// <param name="key">Parameter key.</param>
    /// <param name="value">Parameter value.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_AddEventParameterInt")]
    private static extern void Analytics_AddEventParameterInt(IntPtr eventId, IntPtr key, [MarshalAs(UnmanagedType.I4)] int value);

    /// <summary>
    /// Add a uint parameter for a given custom analytics event.
    /// </summary>
    /// <param name="eventId">The ID of the event that need the parameter.</param>
    /// <param name="key">Parameter key.</param>
    /// <param name="value">Parameter value.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_AddEventParameterUInt")]
    private static extern void Analytics_AddEventParameterUInt(IntPtr eventId, IntPtr key, [MarshalAs(UnmanagedType.U4)] uint value);

    /// <summary>
    /// Add a float parameter for a given custom analytics event.
    /// </summary>
    /// <param name="eventId">The ID of the event that need the parameter.</param>
    /// <param name="key">Parameter key.</param>
    /// <param name="value">Parameter value.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_AddEventParameterFloat")]
    private static extern void Analytics_AddEventParameterFloat(IntPtr eventId, IntPtr key, float value);

    /// <summary>
    /// Send a custom analytics timed or non-timed event.
    /// </summary>
    /// <param name="eventId">The ID of the event to send.</param>
    /// <param name="isTimed">Flag indicating if the event is timed or not.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_SendEvent")]
    private static extern void Analytics_SendEvent(IntPtr eventId, char isTimed);

    /// <summary>
    /// Send a custom analytics timed or non-timed event on a given online network (instead of the default one).
    /// </summary>
    /// <param name="eventId">The ID of the event to send.</param>
    /// <param name="isTimed">Flag indicating if the event is timed or not.</param>
    /// <param name="service">The service network to use.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_SendEventOnService")]
    private static extern void Analytics_SendEventOnService(IntPtr eventId, char isTimed, msdk_Service p_service);

    /// <summary>
    /// End a custom analytics timed event.
    /// </summary>
    /// <param name="eventId">The ID of the event to end.</param>
    [DllImport ("mobilesdk", EntryPoint="Analytics_EndEvent")]
    private static extern void Analytics_EndEvent(IntPtr eventId);

	#endregion// endANALYTICS
	#region USERPROFILE
#region UBISERVICES INITIALIZATION
	/// <summary>
	/// Configures the SDK.
	/// </summary>
	/// <param name="p_applicationBuildId">Application build identifier.</param>
	/// <param name="p_gameStartEventGameVersion">Game start event version.</param>
	/// <param name="p_gameStartEventCustomData">Game start event user data.</param>
	[DllImport ("mobilesdk", EntryPoint="Ubiservices_ConfigureSDK")]
	private static extern void Ubiservices_ConfigureSDK(IntPtr p_applicationBuildId, IntPtr p_gameStartEventGameVersion, IntPtr p_gameStartEventCustomData);

	/// <summary>
	/// Restart the interface and let login again.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint="Ubiservices_RestartLogin")]
	public static extern void Ubiservices_RestartLogin();
#endregion

#region GLOBAL

	/// <summary>
	/// Defines the pointers.
	/// Should be done in the native side aswell for all other platforms than android
	/// </summary>
	/// <param name="authPointer">callback.</param>
	[DllImport ("mobilesdk", EntryPoint = "Ubiservices_DefinePointers")]
	private static extern void Ubiservices_DefinePointers (long authPointer);

	/// <summary>
	/// The four callbacks are passed as long function pointers in this fixed order: display, merge,
	/// unregister, merge data. Each delegate behind them stays in its static field so the addresses
	/// stay valid.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_DefinePointers")]
	private static extern void UserProfile_DefinePointers (long displayPointer, long mergePointer, long unregisterPointer, long mergeDataPointer);
	
	/// <summary>
	/// This is the reply to a merge prompt delivered through the merge callback. Pass MSDK_TRUE to
	/// accept and MSDK_FALSE to refuse.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_OnMergeAction")]
	public static extern void UserProfile_OnMergeAction ([MarshalAs (UnmanagedType.I1)] char p_acceptMerge);
	
	/// <summary>
	/// This is the reply to the account selection prompt. p_profile is a native profile pointer,
	/// the same kind of value the profiles dictionary holds, not a managed object.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_OnAccountSelected")]
	private static extern void UserProfile_OnAccountSelected (IntPtr p_profile);
	
	/// <summary>
	/// This is the reply to an unregister prompt and carries no argument, so the choice is only
	/// confirming.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_OnUnregisterAction")]
	public static extern void UserProfile_OnUnregisterAction();

	/// <summary>
	/// Use it if you want to handle network management 
	/// <remarks>Only web services will be able to connect</remarks>
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_DisableNetworkManagement")]
	public static extern void UserProfile_DisableNetworkManagement();
#endregion
	
#region INIT
	/// <summary>
	/// Start an initialization of the user profile
	/// <remarks>Must be call first</remarks>
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_CallInit")]
	public static extern void UserProfile_CallInit();
	
	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>The status</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_StatusInit")]
	public static extern msdk_Status UserProfile_StatusInit();
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <remarks>To be called when a valid status is sent</remarks>
	/// <returns>The result</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_ResultInit")]
	public static extern msdk_Result UserProfile_ResultInit();
	
	/// <summary>
	/// Releases the user profile
	/// <remarks>To be called when you don't need the user profile anymore</remarks>
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_ReleaseInit")]
	public static extern void UserProfile_ReleaseInit();

	/// <summary>
	/// Gets the ubiservices token
	/// </summary>
	/// <returns>The ubiservices token</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_GetVallaraToken")]
	private static extern IntPtr UserProfile_GetVallaraToken();

	/// <summary>
	/// Gets the federated identifier
	/// </summary>
	/// <returns>The federated identifier</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_GetFederatedId")]
	private static extern IntPtr UserProfile_GetFederatedId();
#endregion


#region SECURITY
	/// <summary>
	/// Key Value pair to store in encrypted archive
	/// </summary>
	/// <param name="p_key">string: Key to identify the data</param>
	/// <param name="p_value">string: data</param>
	/// <param name="p_chunk">UserProfile chunk to output (Public or Private)</param>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_UpdateGameData")]
	private static extern void UserProfile_UpdateGameData (IntPtr p_key, IntPtr p_value, msdk_UserProfileDomain p_domain);
	
	/// <summary>
	/// Deletes a Key value in the specified GameData Chunk
	/// </summary>
	/// <param name="p_key">string</param>
	/// <param name="p_domain">msdk_UserProfileDomain: The Userprofile Domain</param>
	[DllImport ("mobilesdk", EntryPoint="UserProfile_DeleteGameData")]
	private static extern void UserProfile_DeleteGameData(IntPtr p_key, msdk_UserProfileDomain p_domain);

		/// <summary>
	/// Get Game Data in encrypted archive
	/// </summary>
	/// <returns><value>string: A value as a string</value></returns>
	/// <param name="p_key">string :Key to identify the data</param>
	/// <param name="p_chunk">int characterizing the chunk where data will be output, @see UserProfile_GameDatChunk</param>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_GetGameData")]
	private static extern IntPtr UserProfile_GetGameData (IntPtr p_key, msdk_UserProfileDomain domain);

	/// <summary>
	/// Upload game data to online storage
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_SaveGameData")]
	public static extern void UserProfile_SaveGameData ();
	
	/// <summary>
	/// Status of communication.
	/// </summary>
	/// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_SaveGameDataOnlineStatus")]
	public static extern msdk_Status UserProfile_SaveGameDataOnlineStatus();
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>"Result Status"</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_SaveGameDataOnlineResult")]
	public static extern msdk_Result UserProfile_SaveGameDataOnlineResult();
	
	/// <summary>
	/// Inits the user profile
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_CallGameData")]
	public static extern void UserProfile_CallGameData ();
	
	/// <summary>
	/// Status of init game data
	/// </summary>
	/// <returns>The init status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_StatusGameData")]
	public static extern msdk_Status UserProfile_StatusGameData ();
	
	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>"Result Status"</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_ResultGameData")]
	public static extern msdk_Result UserProfile_ResultGameData ();
	
	/// <summary>
	/// Gets the online result.
	/// </summary>
	/// <returns>The result online.</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_ResultGameDataOnline")]
	public static extern msdk_Result UserProfile_ResultGameDataOnline();
	
	/// <summary>
	/// Releases the user profile
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_ReleaseGameData")]
	public static extern void UserProfile_ReleaseGameData ();
	
	/// <summary>
	/// Resturns a temporary path for the last saved file. This method will be removed. Only to simplify the client code implementation.
	/// </summary>
	/// <returns>A temporary path for the save file</returns>
	[DllImport ("mobilesdk", EntryPoint = "UserProfile_GetLocalSave")]
	private static extern IntPtr UserProfile_GetLocalSave ();
	#endregion

#endregion


#region MAILBOX
	/// <summary>
	/// Message called for mail preparing
	/// </summary>
	/// <returns>A structure pointer to the prepared mail</returns>
	/// <param name="p_message">Message to add in the mail</param>
	/// <param name="p_title">Title</param>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_CreateMail")]
	private static extern IntPtr Mailbox_CreateMail (IntPtr p_message, IntPtr p_title);
	
	/// <summary>
	/// Adds a recipient to the mail
	/// </summary>
	/// <param name="p_message">The immediate recipient</param>
	/// <param name="p_title">The final recipient</param>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_AddRecipient")]
	private static extern void Mailbox_AddRecipient (IntPtr p_message, IntPtr p_title);
	
    /// <summary>
    /// Sends the specified mail.
    /// </summary>
    /// <param name="p_mail">Mail.</param>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_SendMail")]
	private static extern void Mailbox_SendMail (IntPtr p_mail);
	
    /// <summary>
    /// Calls a get of all mails for the current user.
    /// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_CallGet")]
	public static extern void Mailbox_CallGet ();
	
    /// <summary>
    /// Gets the status of a get of mails for the current use
	/// </summary>
    /// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_StatusGet")]
	public static extern msdk_Status Mailbox_StatusGet ();
	
    /// <summary>
    /// Gets the result of the get of mails from the current user.
    /// </summary>
    /// <returns>The result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_ResultGet")]
	private static extern IntPtr Mailbox_ResultGet ();
	
    /// <summary>
    /// Releases all memory allocated to get mails from Mailbox.
    /// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_ReleaseGet")]
	public static extern void Mailbox_ReleaseGet ();

    /// <summary>
    /// Reads the specified mail.
    /// </summary>
    /// <param name="p_mail">Mail.</param>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_CallRead")]
	private static extern void Mailbox_CallRead (IntPtr p_mail);
	
    /// <summary>
    /// Gets the status of the read mail
    /// </summary>
    /// <returns>The status.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_StatusRead")]
	private static extern msdk_Status Mailbox_StatusRead (IntPtr p_mail);
	
    /// <summary>
    /// Gets the result of the read mail
    /// </summary>
    /// <returns>the result.</returns>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_ResultRead")]
	private static extern IntPtr Mailbox_ResultRead (IntPtr p_mail);
	
    /// <summary>
    /// Deallocates all data referring to a read mail request
    /// </summary>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_ReleaseRead")]
	private static extern void Mailbox_ReleaseRead (IntPtr p_mail);
	
    /// <summary>
    /// Deletes the specified mail.
    /// </summary>
    /// <param name="p_mail">Mail.</param>
	[DllImport ("mobilesdk", EntryPoint = "Mailbox_Delete")]
	private static extern void Mailbox_Delete (IntPtr p_mail);
    #endregion

#region GAMESESSION
	#region GET

	/// <summary>
	/// Gets the sessions currently in creation or invitation, 
	///ready to being joined by another user
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallGet")]
	public static extern void GameSession_CallGet ();

	/// <summary>
	/// Status of communication
	/// </summary>
	/// <returns>The call status</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusGet")]
	public static extern msdk_Status GameSession_StatusGet ();

	/// <summary>
	/// Result of communication
	/// </summary>
	/// <returns>A list of session</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultGet")]
	private static extern IntPtr GameSession_ResultGet ();

	/// <summary>
	/// Release Result handler
	/// </summary>
	/// <returns>A status code indicating the action result</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseGet")]
	public static extern msdk_Status GameSession_ReleaseGet ();
	#endregion

	#region PREPARE

	/// <summary>
	/// Prepares the game session.
	/// </summary>
	/// <returns>The session.</returns>
	/// <param name="p_expirationTime">P_expiration time.</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_Prepare")]
	private static extern IntPtr GameSession_Prepare ([MarshalAs(UnmanagedType.U4)]uint p_expirationTime);
	
	/// <summary>
	/// Adds a friend to the given GameSession
	/// </summary>
	/// <param name="p_session">Session.</param>
	/// <param name="p_user">User.</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_AddFriend")]
	private static extern void GameSession_AddFriend (IntPtr p_session, IntPtr p_user);

	#endregion

	#region CREATE
	/// <summary>
	/// Creates a session.
	/// </summary>
	/// <param name="p_session">MSDK game matchmaking session structure.</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallCreate")]
	private static extern void GameSession_CallCreate (IntPtr p_session);
	
	/// <summary>
	/// Status of the call
	/// </summary>
	/// <returns>The call status</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusCreate")]
	public static extern msdk_Status GameSession_StatusCreate ();

	/// <summary>
	/// Result of the call 
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultCreate")]
	private static extern IntPtr GameSession_ResultCreate ();

	/// <summary>
	/// Release the memory associated to the call
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseCreate")]
	public static extern void GameSession_ReleaseCreate ();
	#endregion

	#region USER ACCESS SESSION
	/// <summary>
	/// Sets user right on a game session.
	/// </summary>
	/// <param name="p_session">the used game session</param>
	/// <param name="access">the permission to set to the users</param>
	/// <param name="info">a list of key/value pair containing federated ids of the 
	/// users with whom the permissions must be shared</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallUserAccess")]
	private static extern void GameSession_CallUserAccess (IntPtr p_session, msdk_GameSessionAccess access, IntPtr info);

	/// <summary>
	/// Status of user access call
	/// </summary>
	/// <returns>The user access status as a msdk_status structure</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusUserAccess")]
	private static extern msdk_Status GameSession_StatusUserAccess (IntPtr p_user);

	/// <summary>
	/// Result of the call 
	/// </summary>
	/// <returns>The result of the call.</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultUserAccess")]
	private static extern msdk_Result GameSession_ResultUserAccess (IntPtr p_user);

	/// <summary>
	/// Release the memory allocated at set user access.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseUserAccess")]
	private static extern void GameSession_ReleaseUserAccess (IntPtr p_user);
	#endregion

	#region INVITAIONS
	/// <summary>
	/// Invites player with invitation type given in parameter, and custom message.
	/// </summary>
	/// <param name="session">The used structure to keep track</param>
	/// <param name="invitationType">The right to give to the people invited</param>
	/// <param name="message">the custom message to add to the invitation </param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallInvite")]
	private static extern void GameSession_CallInvite (IntPtr p_session, [MarshalAs(UnmanagedType.U4)] uint invitationType, IntPtr message);

	/// <summary>
	/// Invitation call status
	/// </summary>
	/// <returns>The current status</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusInvite")]
	public static extern msdk_Status GameSession_StatusInvite ();

	/// <summary>
	/// Finds the result of the invitation
	/// </summary>
	/// <returns>The invitation result in a structure</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultInvite")]
	public static extern msdk_Result GameSession_ResultInvite ();

	/// <summary>
	/// Releases the invite structure.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseInvite")]
	public static extern void GameSession_ReleaseInvite ();

	/// <summary>
	/// Stops the game session, makes it not discoverable for other players.
	/// </summary>
	/// <param name="session">The game session to stop.</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallStop")]
	private static extern void GameSession_CallStop (IntPtr p_session);

	/// <summary>
	/// Session stop call status
	/// </summary>
	/// <returns>Session stop call status</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusStop")]
	public static extern msdk_Status GameSession_StatusStop ();

	/// <summary>
	/// Session stop call result.
	/// </summary>
	/// <returns>Session stop call result</returns>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultStop")]
	public static extern msdk_Result GameSession_ResultStop ();

	/// <summary>
	/// Release session stop call result handler.
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseStop")]
	public static extern void GameSession_ReleaseStop ();
	#endregion

	#region BUCKETS
    /// <summary>
    /// Prepares the bucket.
    /// </summary>
    /// <returns>The bucket.</returns>
    /// <param name="session">Session.</param>
    /// <param name="name">Name.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_PrepareBucket")]
    private static extern IntPtr GameSession_PrepareBucket (IntPtr session, IntPtr name, msdk_BucketType bucketType);	
	
    /// <summary>
    /// Bucket adds the right.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    /// <param name="federatedId">Federated identifier.</param>
    /// <param name="right">Right.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_BucketAddRight")]
    private static extern void GameSession_BucketAddRight (IntPtr bucket, IntPtr federatedId, IntPtr right);
	
    /// <summary>
    /// Calls the create bucket.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallCreateBucket")]
    private static extern void GameSession_CallCreateBucket (IntPtr bucket);
    
    /// <summary>
    /// Statuses the create bucket.
    /// </summary>
    /// <returns>The create bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_StatusCreateBucket")]
    private static extern msdk_Status GameSession_StatusCreateBucket (IntPtr bucket);

    /// <summary>
    /// Results the create bucket.
    /// </summary>
    /// <returns>The create bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ResultCreateBucket")]
    private static extern msdk_Result GameSession_ResultCreateBucket (IntPtr bucket);

    /// <summary>
    /// Releases the create bucket.
    /// </summary>
    /// <returns>The create bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseCreateBucket")]
    private static extern msdk_Result GameSession_ReleaseCreateBucket (IntPtr bucket);
    
    /// <summary>
    /// Calls the get buckets.
    /// </summary>
    /// <param name="session">Session.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallGetBuckets")]
    private static extern void GameSession_CallGetBuckets (IntPtr session);
    
    /// <summary>
    /// Statuses the get buckets.
    /// </summary>
    /// <returns>The get buckets.</returns>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_StatusGetBuckets")]
    public static extern msdk_Status GameSession_StatusGetBuckets ();
    
    /// <summary>
    /// Results the get buckets.
    /// </summary>
    /// <returns>The get buckets.</returns>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ResultGetBuckets")]
    public static extern msdk_Result GameSession_ResultGetBuckets ();
	
    /// <summary>
    /// Releases the get buckets.
    /// </summary>
    /// <returns>The get buckets.</returns>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseGetBuckets")]
    public static extern msdk_Status GameSession_ReleaseGetBuckets ();
    
    /// <summary>
    /// The bucket pointer from GameSession_PrepareBucket is both the target and the request key.
    /// Keep the same pointer for the Status, Result and Release delete calls.
    /// </summary>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallDeleteBucket")]
    private static extern void GameSession_CallDeleteBucket (IntPtr bucket);
    
    /// <summary>
    /// Poll with the same bucket pointer that was passed to GameSession_CallDeleteBucket.
    /// </summary>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_StatusDeleteBucket")]
    private static extern msdk_Status GameSession_StatusDeleteBucket (IntPtr bucket);
    

    /// <summary>
    /// Read this once the delete status for this bucket shows the result has arrived.
    /// </summary>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ResultDeleteBucket")]
    private static extern msdk_Result GameSession_ResultDeleteBucket (IntPtr bucket);
	
    /// <summary>
    /// Call this once per delete request on that bucket pointer, after the result has been read.
    /// </summary>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseDeleteBucket")]
    private static extern void GameSession_ReleaseDeleteBucket (IntPtr bucket);
    
    /// <summary>
    /// Bucket updates the value.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    /// <param name="value">Value.</param>
    /// <param name="key">Key.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_BucketUpdateValue")]
    private static extern void GameSession_BucketUpdateValue (IntPtr bucket, IntPtr value, IntPtr key);
    
    /// <summary>
    /// Bucket deletes the key.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    /// <param name="key">Key.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_BucketDeleteKey")]
    private static extern void GameSession_BucketDeleteKey (IntPtr bucket, IntPtr key);
    
    /// <summary>
    /// Bucket gets the value.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="bucket">Bucket.</param>
    /// <param name="key">Key.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_BucketGetValue")]
    private static extern IntPtr GameSession_BucketGetValue (IntPtr bucket, IntPtr key);
    
    /// <summary>
    /// Calls the save bucket.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallSaveBucket")]
    private static extern void GameSession_CallSaveBucket (IntPtr bucket);
    
    /// <summary>
    /// Statuses the save bucket.
    /// </summary>
    /// <returns>The save bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_StatusSaveBucket")]
    private static extern msdk_Status GameSession_StatusSaveBucket (IntPtr bucket);

    /// <summary>
    /// Results the save bucket.
    /// </summary>
    /// <returns>The save bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ResultSaveBucket")]
    private static extern msdk_Result GameSession_ResultSaveBucket (IntPtr bucket);

    /// <summary>
    /// Releases the save bucket.
    /// </summary>
    /// <returns>The save bucket.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseSaveBucket")]
    private static extern msdk_Result GameSession_ReleaseSaveBucket (IntPtr bucket);
    
    /// <summary>
    /// Calls the bucket object data.
    /// </summary>
    /// <returns>The bucket object data.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallBucketObjectData")]
    private static extern msdk_Result GameSession_CallBucketObjectData (IntPtr bucket);
    
    /// <summary>
    /// Calls the bucket log data.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    /// <param name="p_startingRecord">P_starting record.</param>
    /// <param name="p_endingRecord">P_ending record.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_CallBucketLogData")]
    private static extern void GameSession_CallBucketLogData(IntPtr bucket, [MarshalAs (UnmanagedType.U4)] uint p_startingRecord, [MarshalAs (UnmanagedType.U4)] uint p_endingRecord);
    
    /// <summary>
    /// Statuses the bucket data.
    /// </summary>
    /// <returns>The bucket data.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_StatusBucketData")]
    private static extern msdk_Status GameSession_StatusBucketData (IntPtr bucket);

    /// <summary>
    /// Results the bucket data.
    /// </summary>
    /// <returns>The bucket data.</returns>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ResultBucketData")]
    private static extern msdk_Result GameSession_ResultBucketData (IntPtr bucket);
	
    /// <summary>
    /// Releases the bucket data.
    /// </summary>
    /// <param name="bucket">Bucket.</param>
    [DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseBucketData")]
    private static extern void GameSession_ReleaseBucketData (IntPtr bucket);
	
	#endregion

	#region MATCH MAKING
	/// <summary>
	/// Sets the portal type to be used during this GameSession
	/// </summary>
	/// <param name="p_session">session to tune</param>
	/// <param name="gs_PortalType">portal type, @see msdk_PortalType</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_SetPortal")]
	private static extern void GameSession_SetPortal (IntPtr p_session, msdk_PortalType p_portalType);

	/// <summary>
	/// Adds a string indexing parameter to the game session
	/// </summary>
	/// <param name="p_session">session to tune</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_AddMatchmakingIndexing")]
	private static extern void GameSession_AddMatchmakingIndexing (IntPtr p_session, IntPtr p_portalType);

	/// <summary>
	/// Queries the list of the available clusters
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallGetClusters")]
	private static extern void GameSession_CallGetClusters ();

	/// <summary>
	/// Status of queryng the list of the cluster attached to the given portal Type
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusGetClusters")]
	private static extern msdk_Status GameSession_StatusGetClusters ();
	
	/// <summary>
	/// Result of the cluster request for the given portal type
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultGetClusters")]
	private static extern IntPtr GameSession_ResultGetClusters ();

	/// <summary>
	/// Release memory used by the get cluster request for the given portal type
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseGetClusters")]
	private static extern msdk_Status GameSession_ReleaseGetClusters ();

	/// <summary>
	/// Query the list of all the gameSessions available on the given portal.
	/// Filter can be given to containt the request to session having attributes matching all the filter collection
	/// </summary>
	/// <param name="p_portal">Portal whose memnber GameSession are queried</param>
	/// <param name="p_limit">maximum number of result to query</param>
	/// <param name="p_filter">Collection of attribute that targeted session must match. Can be set to IntPtr::Zero</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallMatchmaking")]
	private static extern void GameSession_CallMatchmaking (msdk_PortalType p_portal, byte p_limit, IntPtr p_filter, IntPtr p_cluster);
	
	/// <summary>
	/// Gets status of the get call
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusMatchmaking")]
	private static extern msdk_Status GameSession_StatusMatchmaking ();
	
	/// <summary>
	/// Gets result of the get call
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultMatchmaking")]
	private static extern IntPtr GameSession_ResultMatchmaking ();

	/// <summary>
	/// Clear any memory used by the get call
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseMatchmaking")]
	private static extern void GameSession_ReleaseMatchmaking ();

	/// <summary>
	/// Join a previously fetched session in order to join the 
	/// multiplayer
	/// </summary>
	/// <param name="session">Session to be joined</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallJoinMatch")]
	private static extern void GameSession_CallJoinMatch (IntPtr p_session);

	/// <summary>
	/// Joined session status
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusJoinMatch")]
	public static extern msdk_Status GameSession_StatusJoinMatch ();

	/// <summary>
	/// Joined session result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultJoinMatch")]
	public static extern msdk_Result GameSession_ResultJoinMatch ();

	/// <summary>
	/// Release join result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseJoinMatch")]
	public static extern void GameSession_ReleaseJoinMatch ();
	#endregion

	#region SESSION INFO
	/// <summary>
	/// Retreive a session based on its handle
	/// </summary>
	/// <param name="session">User</param>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_CallSessionInfo")]
	private static extern void GameSession_CallSessionInfo (IntPtr p_session);
	
	/// <summary>
	/// Retreived session status
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_StatusSessionInfo")]
	private static extern msdk_Status GameSession_StatusSessionInfo (IntPtr p_session);

	/// <summary>
	/// Retreived session result
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ResultSessionInfo")]
	private static extern msdk_Result GameSession_ResultSessionInfo (IntPtr p_session);

	/// <summary>
	/// Release recovery of session info
	/// </summary>
	[DllImport ("mobilesdk", EntryPoint = "GameSession_ReleaseSessionInfo")]
	private static extern msdk_Result GameSession_ReleaseSessionInfo (IntPtr p_session);
	#endregion
#endregion
}
