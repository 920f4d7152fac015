/*
 * Shows a limited-time pack offer for the player's next pending pack and runs it until it is
 * bought, closed or expires. Execute peeks at the pack queued in the timed-pack model. If there is
 * none, or its end date has passed, it dispatches the dequeue-start event so startup continues,
 * unless the application is still initializing. Otherwise OpenTimedPackPopup pushes the popup,
 * fills its item slots, price and power-up values, and starts a one-tick-per-second countdown.
 * Validate starts a store purchase and binds the store signals. Cancel, timer expiry or the popup
 * being hidden call Clear, which tears down the timer's signals.
 */
using System.Collections.Generic;
using UnityEngine;
using UIManager;
using Fentanor;
using Ownion;
using OwnionLang.Model;
using OwnionLang.Type;
using Ownion.Controller;
using Ownion.Model;
using Ownion.Type;
using Ownion.Event;
using Prisaro.Service;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.View;
using Prisaro.Type;
using Prisaro.Type.Enum;

namespace Prisaro.Controller
{
	/// <summary>
	/// Fields carry the popup, timer, pack and button state between Execute and the callbacks bound
	/// to the popup, timer and store signals.
	/// </summary>
	public class CheckTimedPackController : AbstractController
    {
        /// <summary>
        /// Bit flags: ended is bit 0 and popup hidden is bit 1, so TRANSACTION_COMPLETE is 1 + 2 =
        /// 3, with both bits set.
        /// </summary>
        private static readonly int TRANSACTION_STATE_ENDED = 1;
        private static readonly int TRANSACTION_STATE_POPUP_HIDDEN = 1 << 1;
        private static readonly int TRANSACTION_COMPLETE = TRANSACTION_STATE_ENDED + TRANSACTION_STATE_POPUP_HIDDEN;
        private static readonly string EQUUS_THUMBNAIL_NAME = "Maps/Items/coins_bag_beta";
        private static readonly string GEMS_THUMBNAIL_NAME = "Maps/Items/gems_purse_beta";

        private TimedPackModel _timedPackModel;
        private StartingApplicationModel _startingApplicationModel;
        private InventoryModel _inventoryModel;
        private UserModel _userModel;
        private LangModel _langModel;

        private PlayerTimedPack _playerTimedPack;

        private LoadAssetService _loadAssetService;
        private MSDKPrimaryStoreService _msdkPrimaryStoreService;
        private NetworkService _networkService;
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();
        private Timer _packTimer;

        private TimedPackPopup _popup;
        private TimedPack _timedPack;

        private ItemPack _itemPack;

        private bool _transactionSucceed;
        private int _transactionState;
        
        private InventoryTransaction _msdkTransaction;

        /// <summary>
        /// Checked by the validate and cancel handlers so that a second press is ignored while a
        /// purchase is running or the popup is closing.
        /// </summary>
        private bool _buttonEnable;
        
        public override void CreationComplete()
        {
			_timedPackModel = GetModel<TimedPackModel>();
            _startingApplicationModel = GetModel<StartingApplicationModel>();
            _inventoryModel = GetModel<InventoryModel>();
			_userModel = GetModel<UserModel>();
			_langModel = GetModel<LangModel>();

            _loadAssetService = GetService<LoadAssetService>();
            _msdkPrimaryStoreService = GetService<MSDKPrimaryStoreService>();
            _networkService = GetService<NetworkService>();
            // The request parameters are set once to the POST verb when the controller is created.
            _parameters[NetworkHttpService.VERB] = NetworkRestfulVerb.POST.ToString();
        }

        public override void Execute()
        {
            var evt = GetEvent<TimedPackEvent>();
            // Peek leaves the pack in the model; this controller removes it only when its end date
            // has passed or its countdown timer stops.
            _playerTimedPack = _timedPackModel.PeekPlayerTimedPack();
			_timedPackModel.currentTimedPackOrigin = GetEvent<TimedPackEvent>().origin;

            if (_playerTimedPack == null)
            {
                // While the starting application model is still in INITALIZE, the dequeue event is
                // not dispatched.
                if (_startingApplicationModel.state != ModelState.INITALIZE)
                {
	                Dispatcher.Dispatch(new MVCEvent(StartingApplicationEvent.DEQUEUE_START_EVENT));
                }
            }
            else
            {
                _timedPackModel.currentPlayerTimedPack = _playerTimedPack;
                _timedPack = _timedPackModel.GetTimedPackById(_playerTimedPack.timedPackId);
                OpenTimedPackPopup(_timedPack);
			}
        }

        private void OpenTimedPackPopup(TimedPack timedPack)
        {
            // Remaining time becomes the timer's duration. For example, an end date of 1000 at a
            // current timestamp of 940 gives 60.
            var second = _playerTimedPack.serverEndDate - Timestamp.now;

            // An already expired pack is dropped without showing anything, and startup continues
            // as it does when the queue is empty.
            if (second <= 0)
            {
                _timedPackModel.RemovePlayerTimedPackByTimedPackId(timedPack.id);
                if(_startingApplicationModel.state != ModelState.INITALIZE)
                {
                	Dispatcher.Dispatch(new MVCEvent(StartingApplicationEvent.DEQUEUE_START_EVENT));
                }
                return;
            }

            // PushView returns the base view type; the cast expects the TimedPackPopup entry to
            // produce a TimedPackPopup.
            _popup = (TimedPackPopup)PopupManager.instance.PushView((int)ViewList.TimedPackPopup);
            // Called after _popup is assigned so that SetInteractable reaches the new popup.
            EnableTimedPackPopupButton(true);

            _itemPack = _inventoryModel.GetItemPack(timedPack.itemPackId);

            uint superPowerEffect = 0, powerUpEffect = 0;
            // Slots fill in a fixed order: soft currency, hard currency, horse, then items. With
            // both currencies and a horse, the first item lands in slot 3.
            int packItemUIIndex = 0;

            if(_itemPack.softCurrency > 0)
            {
                var packItemUI = _popup.packItemUIs[packItemUIIndex];
                packItemUI.UpdateItem(
                    _loadAssetService.LoadSpriteAsset(EQUUS_THUMBNAIL_NAME), 
                    _langModel.GetText(_langModel.LoadFileFromName(_popup.equusTranslatationTuple.file), _popup.equusTranslatationTuple.key),
                    _itemPack.softCurrency
                    );
                ++packItemUIIndex;
            }

            if(_itemPack.hardCurrency > 0)
            {
                var packItemUI = _popup.packItemUIs[packItemUIIndex];
                packItemUI.UpdateItem(
                    _loadAssetService.LoadSpriteAsset(GEMS_THUMBNAIL_NAME),
                    _langModel.GetText(_langModel.LoadFileFromName(_popup.gemsTranslationTuple.file), _popup.gemsTranslationTuple.key),
                    _itemPack.hardCurrency
                    );
                ++packItemUIIndex;
            }

            if(_itemPack.horseIdWrapper.isValid)
            {
                var newHorse = _inventoryModel.GetBuyableHorse(_itemPack.horseIdWrapper.id);
                var packItemUI = _popup.packItemUIs[packItemUIIndex];
                packItemUI.UpdateItem(
                    _loadAssetService.LoadSpriteAsset(newHorse.thumbnailName),
                    _langModel.GetText(_langModel.LoadFileFromName(BuyableHorse.BUYABLE_HORSES_TRANSLATION_FILE), newHorse.localizedNameKey),
                    1
                );
                ++packItemUIIndex;
            }

            // Both counters advance together. The loop stops when either the items or the slots
            // run out. For example, with 5 slots, 2 used by currencies and 4 items, only the first
            // 3 items are shown.
            for(int i = 0; i < _itemPack.itemIds.Count && packItemUIIndex < _popup.packItemUIs.Count; ++packItemUIIndex, ++i)
            {
                var item = _inventoryModel.GetItemById(_itemPack.itemIds[i].v0);
                TranslationTuple itemCategoryTranslation = null;

                // Items without a subcategory are labelled with their main category instead.
                if(item.subCategory == ItemSubCategoryType.undefined)
                {
                    itemCategoryTranslation = _popup.itemMainCategoryTranslations.translationKeysByItemCategory[item.mainCategory];
                }
                else
                {
                    itemCategoryTranslation = _popup.itemSubCategoryTranslations.translationKeysByItemCategory[item.subCategory];
                }

                var itemName = _langModel.GetText(_langModel.LoadFileFromName(item.translationFile), item.localizedNameId);
                var itemCategory = _langModel.GetText(_langModel.LoadFileFromName(itemCategoryTranslation.file), itemCategoryTranslation.key);
                var packItemUI = _popup.packItemUIs[packItemUIIndex];
                packItemUI.UpdateItem(
                    _loadAssetService.LoadSpriteAsset(item.thumbnailNames[_userModel.genderId]),
                    itemCategory + " " + itemName,
                    0
                );
            }

            _popup.SetBonusPanelVisibility(_timedPack.showBonusPanel);

            // Every item in the pack is scanned here, including items that got no slot. If several
            // power-up items are present, the last one's value wins.
            if(_timedPack.showBonusPanel)
            {
                for(int i = 0; i < _itemPack.itemIds.Count; ++i)
                {
                    var item = _inventoryModel.GetItemById(_itemPack.itemIds[i].v0);

                    if(item.uniqueId == PowerUpModel.BOOSTER_ID ||
                       item.uniqueId == PowerUpModel.STAMINER_ID ||
                       item.uniqueId == PowerUpModel.JUMPER_ID)
                    {
                        powerUpEffect = _itemPack.itemIds[i].v1;
                    }
                    else if(item.uniqueId == PowerUpModel.SUPER_POWER_ID)
                    {
                        superPowerEffect = _itemPack.itemIds[i].v1;
                    }
                }
            }

            // Unbound again in PopupHiddenHandler once this popup is hidden.
            PopupManager.instance.popupHidden.Bind(PopupHiddenHandler);

            var msdkPrimaryStoreItem = MSDKPrimaryStoreService.GetPrimaryStoreItem(timedPack.identifier, false);
            // The zero price is only a base; the store pack's raw and formatted prices overwrite
            // the real-currency fields.
            Price price = new Price(0, 0);
            price.realCurrency = msdkPrimaryStoreItem.item.storePack.m_price;
            price.formattedRealCurrency = msdkPrimaryStoreItem.item.storePack.m_formattedPrice;
            _popup.UpdatePrice(price, timedPack.pourcent);
            _popup.UpdatePowerUp(powerUpEffect, superPowerEffect);

            _packTimer = new Timer(second, 1f, false);
            _packTimer.ticked.Bind(TimerPackTickedHandler);
            _packTimer.stopped.Bind(TimerPackStopedHandler);
            // Called once by hand so the popup shows the full remaining time before the first
            // tick.
            TimerPackTickedHandler(_packTimer);
            _packTimer.Start();

            _popup.SetTitle(_langModel.GetText(_langModel.LoadFileFromName(timedPack.longTitleLocalizedFileName), timedPack.longTitleLocalizedNameKey));
            _popup.SetImage(_loadAssetService.LoadSpriteAsset(timedPack.largePicture[0]));

            _popup.validateSignal.Bind(ValidateTimedPackPopupHandler);
            _popup.cancelSignal.Bind(CancelTimedPackPopupHandler);
        }

        void TimerPackTickedHandler(Timer timer)
        {
            // Remaining time is the duration minus the ticks elapsed. For example, a duration of
            // 60 after 15 ticks shows 45.
            _popup.UpdateTimer((int)timer.time - timer.numTick);
        }

        void TimerPackStopedHandler(Timer timer)
        {
            // On expiry the pack is removed, startup may continue, the popup is popped and the
            // timer is torn down.
            _timedPackModel.RemovePlayerTimedPackByTimedPackId(_timedPack.id);
            if (_startingApplicationModel.state != ModelState.INITALIZE)
            {
                Dispatcher.Dispatch(new MVCEvent(StartingApplicationEvent.DEQUEUE_START_EVENT));
            }
            PopupManager.instance.PopView();
            Clear();
        }

        void ValidateTimedPackPopupHandler(int index)
        {
            if(!_buttonEnable) { return; }
        	EnableTimedPackPopupButton(false);
        	_transactionSucceed = false;
            // All three store handlers are bound before BuyItem, so the purchase result reaches
            // them whichever way it ends.
            _msdkPrimaryStoreService.canceled.Bind(CancelTransactionHandler);
            _msdkPrimaryStoreService.released.Bind(ReleasedTransation);
            _msdkPrimaryStoreService.consumed.Bind(ConsumedTransactionHandler);
            _msdkPrimaryStoreService.BuyItem(_timedPack.identifier);
        }

        void PopupHiddenHandler(int popupId)
        {
        	// popupHidden fires for every popup, so only the timed-pack popup triggers cleanup and
        	// the unbind.
        	if(popupId == (int)ViewList.TimedPackPopup)
            {
                Clear();
				PopupManager.instance.popupHidden.Unbind(PopupHiddenHandler);
            }
        }

        void ReleasedTransation(bool released)
        {
            // A released purchase re-enables the buttons so the player can try again or close the
            // popup. Each store handler unbinds all three signals.
            EnableTimedPackPopupButton(true);
            _msdkPrimaryStoreService.consumed.Unbind(ConsumedTransactionHandler);
            _msdkPrimaryStoreService.canceled.Unbind(CancelTransactionHandler);
            _msdkPrimaryStoreService.released.Unbind(ReleasedTransation);
        }

        void CancelTransactionHandler(bool canceled)
        {
            // A canceled purchase is handled the same way as a release.
            EnableTimedPackPopupButton(true);
            _msdkPrimaryStoreService.consumed.Unbind(ConsumedTransactionHandler);
            _msdkPrimaryStoreService.canceled.Unbind(CancelTransactionHandler);
            _msdkPrimaryStoreService.released.Unbind(ReleasedTransation);
        }

        void ConsumedTransactionHandler(InventoryTransaction transaction)
        {
            // After consumption the buttons stay disabled and the popup stays open. This handler
            // only unbinds the store signals.
            _msdkPrimaryStoreService.consumed.Unbind(ConsumedTransactionHandler);
            _msdkPrimaryStoreService.canceled.Unbind(CancelTransactionHandler);
            _msdkPrimaryStoreService.released.Unbind(ReleasedTransation);
        }

        void CancelTimedPackPopupHandler(int index)
        {
            if(!_buttonEnable) { return; }
            EnableTimedPackPopupButton(false);
            // Clear runs before PopView.
            Clear();

            PopupManager.instance.PopView();
            
            if(_startingApplicationModel.state != ModelState.INITALIZE)
            {
                Dispatcher.Dispatch(new MVCEvent(StartingApplicationEvent.DEQUEUE_START_EVENT));
            }
        }

        private void EnableTimedPackPopupButton(bool enable)
        {
            _buttonEnable = enable;
            // _popup can be null after Clear, so the interactable state is only pushed to a live
            // popup.
            if (_popup != null) { _popup.SetInteractable(enable); }
        }

        private void Clear()
        {
            // The tick and stop signals are disposed before Stop is called. TimerPackStopedHandler
            // itself ends by calling Clear.
            _packTimer.ticked.Dispose();
            _packTimer.stopped.Dispose();
            _packTimer.Stop();
            _transactionSucceed = false;
            _popup = null;
            _transactionState = 0;
        }

        public override void Reset()
        {
        }
    }
}
