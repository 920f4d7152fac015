/* Stand-in for the native "mobilesdk" library, the outside ad, billing, notification, social and
 * sign-in service that src/MSDK.cs binds with [DllImport("mobilesdk")]. It is not that
 * service: it exports the functions that MSDK's public externs and the game's MSDKGamePreferences
 * and MSDKPrimaryStoreService reach. Requests complete at once in memory (status MSDK_ENDED,
 * result MSDK_SUCCESS, ids 1..127); local notifications keep what they are given while the process
 * runs, and preferences from run to run in GamePreferences.txt in the working directory; device calls
 * answer from this machine. The store answers unpaid: a
 * purchase ends cancelled, and only a test's own call to msdk_test_SetStorePaid changes that; the
 * store lists the products of its catalogue, store-products.txt beside this library, and those a test
 * lists with msdk_test_ListStoreItem; a product it does not list ends as an invalid product. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <malloc.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { SUCCESS = 0, USER_CANCEL = 1, BAD_PARAMETER = 8, NOT_LIKED = 15, ENDED = 2, TS_COMPLETED = 0, TS_CANCELED = 3,
       TS_INVALID_PRODUCT_ID = 7 };

#define STATUS(f, ...) int f(__VA_ARGS__) { return ENDED; }
#define RESULT(f, ...) int f(__VA_ARGS__) { return SUCCESS; }
#define NOOP(f, ...) void f(__VA_ARGS__) { }
#define CALLID(f, ...) char f(__VA_ARGS__) { return next_id(); }

static char next_id(void) { static int id; id = id % 127 + 1; return (char)id; }

/* --- log: lines go to the registered game logger, else to stderr --- */
typedef struct { void (*log)(void* userData, const char* message); void* userData; } msdk_LogInterface;
static msdk_LogInterface logger;
void Logging_RegisterLogger(msdk_LogInterface* p_interface) { logger = *p_interface; }
static void say(const char* format, ...) {
    char line[256];
    va_list args;
    va_start(args, format);
    vsnprintf(line, sizeof line, format, args);
    va_end(args);
    if (logger.log) logger.log(logger.userData, line); else fprintf(stderr, "mobilesdk: %s\n", line);
}

/* --- life cycle, campaign tracking, allocator --- */
NOOP(set_s_CampaignMask, uint32_t mask) NOOP(CampaignTracking_Init, void)
STATUS(msdk_StatusInit, void) NOOP(msdk_Pause, void) NOOP(msdk_Resume, void) NOOP(msdk_Uninit, void)
char msdk_OnActivityResult(int32_t requestCode, int32_t resultCode, void* intentData) { return 0; }
void* DefaultAllocator_Alloc(uint32_t p_size) { return malloc(p_size); }
void* DefaultAllocator_AllocAligned(uint32_t p_size, uint32_t p_alignment) {
    void* p = NULL;
    return posix_memalign(&p, p_alignment < sizeof(void*) ? sizeof(void*) : p_alignment, p_size) ? NULL : p;
}
void* DefaultAllocator_Realloc(void* p_oldPtr, uint32_t p_size) { return realloc(p_oldPtr, p_size); }
void* DefaultAllocator_ReallocAligned(void* p_oldPtr, uint32_t p_size, uint32_t p_alignment) {
    if (p_alignment <= _Alignof(max_align_t)) return realloc(p_oldPtr, p_size);
    void* p = DefaultAllocator_AllocAligned(p_size, p_alignment);
    size_t old = p_oldPtr ? malloc_usable_size(p_oldPtr) : 0;
    if (p && old) memcpy(p, p_oldPtr, old < p_size ? old : p_size);
    if (p) free(p_oldPtr);
    return p;
}
void DefaultAllocator_Free(void* p_ptr) { free(p_ptr); }
uint32_t DefaultAllocator_GetMaxAllocationSize(void) { return UINT32_MAX; }
uint32_t DefaultAllocator_GetAlignment(void) { return _Alignof(max_align_t); }

/* --- ads --- */
NOOP(AdNetwork_InitFlurryAds, void) CALLID(Ad_CallInit, void) STATUS(Ad_StatusInit, char id) RESULT(Ad_ResultInit, char id)
NOOP(Ad_ReleaseInit, char id) CALLID(Ad_CallPreload, void* adInfo) STATUS(Ad_StatusPreload, char id)
RESULT(Ad_ResultPreload, char id) NOOP(Ad_Display, char id) NOOP(Ad_Delete, char id)
STATUS(Ad_StatusVirtualCurrency, char id) NOOP(Ad_ReleaseVirtualCurrency, char id)

/* --- store and billing: the catalogue's products are listed and nothing is paid --- */
typedef struct { int result; int status; } msdk_PrimaryPurchaseResult;
typedef struct { float m_price; char* m_formattedPrice; } msdk_StorePack;
typedef struct { char* identifier; msdk_StorePack storePack; } msdk_PrimaryItem;
static msdk_PrimaryItem listed[16];
static struct { uint32_t count; msdk_PrimaryItem* items; } primary_store = { 0, listed };
static char paid;
static msdk_PrimaryPurchaseResult purchase;
void msdk_test_SetStorePaid(char p_paid) { paid = p_paid; } /* tests only */
void msdk_test_ListStoreItem(const char* identifier, float price, const char* formattedPrice) {
    if (primary_store.count < 16) listed[primary_store.count++] = (msdk_PrimaryItem){ strdup(identifier), { price, strdup(formattedPrice) } };
}
/* The catalogue, read when the library loads: one product a line, "identifier price shown price";
 * a line starting with # is a comment. */
__attribute__((constructor)) static void load_catalogue(void) {
    Dl_info self;
    char path[4096], line[600], id[256], shown[256];
    float price;
    FILE* catalogue;
    if (!dladdr((void*)load_catalogue, &self)) return;
    snprintf(path, sizeof path, "%s", self.dli_fname);
    strcpy(strrchr(path, '/') ? strrchr(path, '/') + 1 : path, "store-products.txt");
    if (!(catalogue = fopen(path, "r"))) return;
    while (fgets(line, sizeof line, catalogue))
        if (line[0] != '#' && sscanf(line, "%255s %f %255[^\n]", id, &price, shown) == 3) msdk_test_ListStoreItem(id, price, shown);
    fclose(catalogue);
}
NOOP(Store_CallInit, void) STATUS(Store_StatusInit, void) RESULT(Store_ResultInit, void) NOOP(Store_Release, void)
void* Store_GetPrimaryStore(void) { return &primary_store; }
NOOP(Store_ReleaseResumedTransactions, void) NOOP(Store_CallRestoreItems, void)
STATUS(Store_StatusRestoreItems, void) RESULT(Store_ResultRestoreItems, void) NOOP(Store_ReleaseRestoreItems, void)
NOOP(IAPManager_CallInit, void* products) STATUS(IAPManager_StatusInit, void) RESULT(IAPManager_ResultInit, void)
NOOP(IAPManager_ReleaseInit, void)
static char unlisted[128]; /* by request id: the product asked for is not in the catalogue */
char IAPManager_CallBuyUsingProductId(const char* productId) {
    char id = next_id();
    uint32_t i = 0;
    while (i < primary_store.count && strcmp(listed[i].identifier, productId)) i++;
    unlisted[id & 127] = i == primary_store.count;
    return id;
}
STATUS(IAPManager_StatusBuyUsingProductId, char id)
void* IAPManager_ResultBuyUsingProductId(char id) {
    char invalid = unlisted[id & 127];
    purchase.result = invalid ? BAD_PARAMETER : paid ? SUCCESS : USER_CANCEL;
    purchase.status = invalid ? TS_INVALID_PRODUCT_ID : paid ? TS_COMPLETED : TS_CANCELED;
    return &purchase;
}
NOOP(IAPManager_ReleaseBuyUsingProductId, char id) CALLID(IAPManager_CallConsumeProduct, const char* productId)
STATUS(IAPManager_StatusConsumeProduct, char id) NOOP(IAPManager_ReleaseConsumeProduct, char id)
NOOP(IAPManager_CallRestorePurchase, void) STATUS(IAPManager_StatusRestorePurchase, void)
RESULT(IAPManager_ResultRestorePurchase, void) NOOP(IAPManager_ReleaseRestorePurchase, void)
STATUS(IAPManager_StatusBuyPack, void) NOOP(IAPManager_ReleaseBuyPack, void) NOOP(IAPManager_CallRestorePacks, void)
STATUS(IAPManager_StatusRestorePacks, void) NOOP(IAPManager_ReleaseRestorePacks, void)
NOOP(IAPManager_SamsungApps_IapRedirection, void)

/* --- local and push notifications --- */
typedef struct pair { char *key, *value; struct pair* next; } pair;
typedef struct { char *title, *body, *ticker, *icon, *sound, *date; int repeat; unsigned char displayed; pair* values; } note;
#define MAX_SCHEDULED 64
static note* scheduled[MAX_SCHEDULED + 1]; /* null-terminated, as Notification_GetScheculed returns it */
static char registered;
static void keep(char** field, const char* text) { free(*field); *field = text ? strdup(text) : NULL; }
void Notification_RegisterForPush(void) { registered = 1; }
NOOP(Notification_Register, void)
char Notification_IsRegisteredForPush(void) { return registered; }
void* Notification_CreateLocal(void) { return calloc(1, sizeof(note)); }
void Notification_SetFireDate(note* n, const char* date) { keep(&n->date, date); }
void Notification_SetFireTime(note* n, uint32_t seconds) {
    char date[32];
    time_t at = time(NULL) + seconds;
    strftime(date, sizeof date, "%Y-%m-%d %H:%M:%S", localtime(&at));
    keep(&n->date, date);
}
void Notification_SetRepeatInterval(note* n, int unit) { n->repeat = unit; }
void Notification_SetIcon(note* n, const char* icon) { keep(&n->icon, icon); }
void Notification_SetBody(note* n, const char* body) { keep(&n->body, body); }
void Notification_SetSound(note* n, const char* sound) { keep(&n->sound, sound); }
void Notification_SetIsDisplayed(note* n, unsigned char displayed) { n->displayed = displayed; }
void Notification_SetTitle(note* n, const char* title) { keep(&n->title, title); }
void Notification_SetTicker(note* n, const char* ticker) { keep(&n->ticker, ticker); }
void Notification_AddKeyValue(note* n, const char* key, const char* value) {
    pair* p = calloc(1, sizeof *p);
    keep(&p->key, key);
    keep(&p->value, value);
    p->next = n->values;
    n->values = p;
}
void Notification_CancelLocal(note* n) {
    int i = 0;
    while (scheduled[i] && scheduled[i] != n) i++;
    for (; scheduled[i]; i++) scheduled[i] = scheduled[i + 1];
}
void Notification_ScheduleLocal(note* n) {
    int i = 0;
    Notification_CancelLocal(n);
    while (scheduled[i]) i++;
    if (i < MAX_SCHEDULED) scheduled[i] = n;
}
void* Notification_GetScheculed(void) { return scheduled; }
void Notification_CancelAllLocals(void) { memset(scheduled, 0, sizeof scheduled); }
void Notification_ReleaseLocal(note* n) {
    Notification_CancelLocal(n);
    for (pair* p = n->values, *next; p; p = next) { next = p->next; free(p->key); free(p->value); free(p); }
    free(n->title); free(n->body); free(n->ticker); free(n->icon); free(n->sound); free(n->date);
    free(n);
}
void* Notification_GetTitle(note* n) { return n->title; }
void* Notification_GetCustomValue(note* n, const char* key) {
    for (pair* p = n->values; p; p = p->next) if (!strcmp(p->key, key)) return p->value;
    return NULL;
}
void* Notification_GetDate(note* n) { return n->date; }
void* Notification_GetBody(note* n) { return n->body; }

/* --- achievements, friends, leaderboards --- */
STATUS(Achievement_StatusUpdateAchievement, char id) RESULT(Achievement_ResultUpdateAchievement, char id)
NOOP(Achievement_ReleaseUpdateAchievement, char id) NOOP(Achievement_ResetAchievements, int network)
NOOP(Achievement_CallUserAchievements, int network) NOOP(Achievement_CallGameAchievements, int network)
STATUS(Achievement_StatusAchievements, int network) NOOP(Achievement_ReleaseAchievements, int network)
RESULT(Achievement_ShowNativeInterface, int network) NOOP(Achievement_CallNativeInterface, int network)
STATUS(Achievement_StatusNativeInterface, int network) RESULT(Achievement_ResultNativeInterface, int network)
NOOP(Achievement_ReleaseNativeInterface, int network) NOOP(Achievement_ShowCompletionBanner, char shown)
NOOP(FriendList_CallFriendsList, int network) STATUS(FriendList_StatusFriendsList, int network)
NOOP(FriendList_ReleaseFriendsList, int network)
STATUS(Leaderboard_StatusPublishScore, unsigned char id) RESULT(Leaderboard_ResultPublishScore, unsigned char id)
NOOP(Leaderboard_ReleasePublishScore, char id) STATUS(Leaderboard_StatusRegisterScore, char id)
RESULT(Leaderboard_ResultRegisterScore, char id) NOOP(Leaderboard_ReleaseRegisterScore, char id)
STATUS(Leaderboard_StatusStats, void) NOOP(Leaderboard_ReleaseStats, void)

/* --- social: connection, Google token, invitations, wall --- */
static char connected[17], token;
NOOP(SocialConnection_onActivityResult, int32_t requestCode, int32_t resultCode, void* data)
char SocialConnection_IsConnected(int network) { return network >= 0 && network < 17 && connected[network]; }
void SocialConnection_CallConnect(int network) { if (network >= 0 && network < 17) connected[network] = 1; }
STATUS(SocialConnection_StatusConnect, int network) RESULT(SocialConnection_ResultConnect, int network)
NOOP(SocialConnection_ReleaseConnect, int network) NOOP(SocialConnection_CallAutoConnect, void)
STATUS(SocialConnection_StatusAutoConnect, void) NOOP(SocialConnection_ReleaseAutoConnect, void)
void SocialConnection_Logout(int network) { if (network >= 0 && network < 17) connected[network] = 0; }
void Google_CallGetToken(void) { token = 1; }
char Google_IsTokenAvailable(void) { return token; }
STATUS(Invitation_StatusInvite, int network) RESULT(Invitation_ResultInvite, int network)
NOOP(Invitation_ReleaseInvite, int network) STATUS(Invitation_StatusSendRequest, void)
NOOP(Invitation_ReleaseSendRequest, void) NOOP(Invitation_CallGetRequests, int network)
STATUS(Invitation_StatusGetRequests, int network) NOOP(Invitation_ReleaseGetRequests, int network)
STATUS(Invitation_StatusDeleteRequest, char id) RESULT(Invitation_ResultDeleteRequest, char id)
NOOP(Invitation_ReleaseDeleteRequest, char id)
STATUS(Wall_StatusPublish, void) RESULT(Wall_ResultPublish, void) NOOP(Wall_ReleasePublish, void)
STATUS(Wall_StatusIsLiked, int network) NOOP(Wall_ReleaseIsLiked, int network)
int Wall_ResultIsLiked(int network) { return NOT_LIKED; }

/* --- analytics: each event is written to the log --- */
void Analytics_AddParamFbInt(int event, int param, int16_t value) { say("Analytics_AddParamFbInt %d %d %d", event, param, value); }
void Analytics_TrackFbEvent(int event) { say("Analytics_TrackFbEvent %d", event); }
void Analytics_TrackFbEventWithValue(int event, float value) { say("Analytics_TrackFbEventWithValue %d %g", event, value); }
void Analytics_ActivateDNA(void) { say("Analytics_ActivateDNA"); }
void Analytics_ActivateDNAOnUAT(void) { say("Analytics_ActivateDNAOnUAT"); }
void Analytics_ActivateDNAWithCustomToken(void) { say("Analytics_ActivateDNAWithCustomToken"); }

/* --- user profile, sign-in, cloud save --- */
NOOP(Ubiservices_RestartLogin, void) NOOP(UserProfile_OnMergeAction, char accept) NOOP(UserProfile_OnUnregisterAction, void)
NOOP(UserProfile_DisableNetworkManagement, void) NOOP(UserProfile_CallInit, void) STATUS(UserProfile_StatusInit, void)
RESULT(UserProfile_ResultInit, void) NOOP(UserProfile_ReleaseInit, void) NOOP(UserProfile_SaveGameData, void)
STATUS(UserProfile_SaveGameDataOnlineStatus, void) RESULT(UserProfile_SaveGameDataOnlineResult, void)
NOOP(UserProfile_CallGameData, void) STATUS(UserProfile_StatusGameData, void) RESULT(UserProfile_ResultGameData, void)
RESULT(UserProfile_ResultGameDataOnline, void) NOOP(UserProfile_ReleaseGameData, void)

/* --- mailbox and game sessions --- */
NOOP(Mailbox_CallGet, void) STATUS(Mailbox_StatusGet, void) NOOP(Mailbox_ReleaseGet, void)
NOOP(GameSession_CallGet, void) STATUS(GameSession_StatusGet, void) STATUS(GameSession_ReleaseGet, void)
STATUS(GameSession_StatusCreate, void) NOOP(GameSession_ReleaseCreate, void)
STATUS(GameSession_StatusInvite, void) RESULT(GameSession_ResultInvite, void) NOOP(GameSession_ReleaseInvite, void)
STATUS(GameSession_StatusStop, void) RESULT(GameSession_ResultStop, void) NOOP(GameSession_ReleaseStop, void)
STATUS(GameSession_StatusGetBuckets, void) RESULT(GameSession_ResultGetBuckets, void)
STATUS(GameSession_ReleaseGetBuckets, void) STATUS(GameSession_StatusJoinMatch, void)
RESULT(GameSession_ResultJoinMatch, void) NOOP(GameSession_ReleaseJoinMatch, void)

/* --- preferences and device: the preferences last from run to run in one plain file in the working
 * directory, a line a key ("key<TAB>value"), read at first use and written by GamePreferences_Flush --- */
#define PREFERENCES_FILE "GamePreferences.txt"
typedef struct pref { char* key; float value; struct pref* next; } pref;
static pref* prefs;
static char prefs_loaded;
void GamePreferences_UpdateFloat(const char* key, float value);
static void load_prefs(void) {
    char line[600], key[512];
    float value;
    FILE* file;
    prefs_loaded = 1;
    if (!(file = fopen(PREFERENCES_FILE, "r"))) return;
    while (fgets(line, sizeof line, file))
        if (sscanf(line, "%511[^\t]\t%f", key, &value) == 2) GamePreferences_UpdateFloat(key, value);
    fclose(file);
}
static pref* find_pref(const char* key) {
    if (!prefs_loaded) load_prefs();
    for (pref* p = prefs; p; p = p->next) if (!strcmp(p->key, key)) return p;
    return NULL;
}
float GamePreferences_GetFloat(const char* key, float fallback) { pref* p = find_pref(key); return p ? p->value : fallback; }
void GamePreferences_UpdateFloat(const char* key, float value) {
    pref* p = find_pref(key);
    if (!p) { p = calloc(1, sizeof *p); p->key = strdup(key); p->next = prefs; prefs = p; }
    p->value = value;
}
void GamePreferences_Flush(void) {
    FILE* file;
    if (!prefs_loaded) load_prefs();
    if (!(file = fopen(PREFERENCES_FILE, "w"))) return;
    for (pref* p = prefs; p; p = p->next) fprintf(file, "%s\t%.9g\n", p->key, p->value);
    fclose(file);
}
typedef struct { double latitude, longitude; float accuracy; } msdk_LocationInfo;
uint32_t DeviceTime(void) { return (uint32_t)time(NULL); }
msdk_LocationInfo DeviceGPSLocation(void) { msdk_LocationInfo none = { 0, 0, -1 }; return none; } /* no GPS here */
