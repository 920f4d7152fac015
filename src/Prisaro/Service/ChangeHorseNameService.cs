/*
 * When the horses model reports a new horse, a popup opens to name it. It waits until the language
 * model is READY and the duplicated-items service has finished. If the horse is not in the paddock
 * and every paddock horse is sick, an informative popup is shown instead. Ride or Customize
 * renames the horse, then either dispatches a current-horse switch for a paddock horse or
 * dispatches a stable switch to swap it in; for the swap, the stableUpdated signal closes the
 * popup. When the name popup hides, the application state chosen by the button is dispatched.
 * _newHorse carries the horse across these callbacks and is cleared when each path ends.
 */
using Ownion.Service;
using Prisaro.Model;
using Prisaro.Event;
using Ownion.Event;
using UnityEngine;
using Prisaro.View;
using UnityEngine.UI;
using Fentanor.Type;
using Prisaro.Type;
using OwnionLang.Model;
using Ownion.Model;
using Prisaro.Type.Enum;
using Prisaro.Asset;

namespace Prisaro.Service
{
    public partial class ChangeHorseNameService : AbstractService
    {

        private readonly string HORSE_SICK_INFORMATIVE_POPUP_TRANSLATIONS = "AssetsLibrary/HorseSickInformativePopupTranslations";

        private HorsesModel _horsesModel;
        private LangModel _langModel;
        /// <summary>
        /// Set by the Ride or Customize handler and read in PopupHiddenHandler; it stays IN_GAME
        /// unless Customize was pressed.
        /// </summary>
        private ApplicationState _nextApplicationState = ApplicationState.IN_GAME;
        private InGameNotificationService _inGameNotificationService;
        private ChangeHorseNamePopupView _changeHorseNamePopupView;
        /// <summary>
        /// The horse being named; null means no naming flow is pending, which NewHorsePlacedHandler
        /// and LangModelStateChangedHandler check.
        /// </summary>
        private Horse _newHorse;
    	private DuplicatedItemsService _duplicatedItemService;

        private HorseSickInformativePopupTranslations _horseSickInformativePopupTranslations; 

        public ChangeHorseNameService()
        {
        }

        public override void Start()
        {
            _horsesModel = GetModel<HorsesModel>();
            _langModel = GetModel<LangModel>();
            _inGameNotificationService = GetService<InGameNotificationService>();
	        _duplicatedItemService = GetService<DuplicatedItemsService>();

            _horsesModel.newHorseObtained.Bind(NewHorseObtainedHandler);
            _horsesModel.stableUpdated.Bind(NewHorsePlacedHandler);

            ChangeUpdateMode(ServiceUpdateMode.MONITORING);
        }

        private void NewHorseObtainedHandler(Horse horse)
        {
	        Debug.Log ("ChangeHorseNameServices - NewHorseObtained - " + _duplicatedItemService.duplicatedItemCount + ".");
            // A second new horse that arrives before the flow ends replaces the first one here.
            _newHorse = horse;

            if (_langModel.state == ModelState.READY)
            {
	            if (_duplicatedItemService.isWorking)
	            {
		            // The HasCallback check keeps the handler from being bound twice when several
		            // horses arrive during duplicate removal; the handler unbinds itself after
		            // firing once.
		            if (!_duplicatedItemService.allDuplicateItemsRemoved.HasCallback(DuplicatedItemRemovedHandler))
			            _duplicatedItemService.allDuplicateItemsRemoved.Bind(DuplicatedItemRemovedHandler);
	            }
	            else
	            {
		            OpenPopup();
	            }
            }
            else
            {
                _langModel.stateChanged.Bind(LangModelStateChangedHandler);
            }
        }

		private void DuplicatedItemRemovedHandler(int removedCount)
		{
			_duplicatedItemService.allDuplicateItemsRemoved.Unbind(DuplicatedItemRemovedHandler);
			OpenPopup();
		}

        private void LangModelStateChangedHandler(ModelState modelState)
        {
            // This is a one-shot listener that unbinds on the first state change, even if that
            // change is not to READY.
            _langModel.stateChanged.Unbind(LangModelStateChangedHandler);
            // Running the full handler again means the duplicated-items check still applies once
            // the language model is ready.
            if (modelState == ModelState.READY && _newHorse != null)
                NewHorseObtainedHandler(_newHorse);
        }

        private void OpenPopup()
        {
            // The sick check applies only to horses outside the paddock, whose Ride or Customize
            // path goes through the stable swap in SetNewHorseInPaddock.
            if(!_newHorse.isInPaddock && AreAllPaddockHorsesSick())
            {
                ShowAllPaddockHorsesAreSickPopup();
                return;
            }

            var changeHorseNamePopupView = (ChangeHorseNamePopupView)UIManager.PopupManager.instance.PushView(PopupType.CHANGE_HORSE_NAME);

            changeHorseNamePopupView.nameInputField.text = string.Empty;
            changeHorseNamePopupView.rideButton.interactable = false;
		    changeHorseNamePopupView.customizeButton.interactable = false;

            changeHorseNamePopupView.rideSignal.Bind(OnRideButtonClickHandler);
		    changeHorseNamePopupView.customizeSignal.Bind(OnCustomizeButtonClickHandler);
		    changeHorseNamePopupView.nameInputChangedSignal.Bind(NameInputFieldOnValueChanged);
            changeHorseNamePopupView.cancelSignal.Bind(CancelSignalHandler);

            // This is bound each time the popup opens. PopupHiddenHandler unbinds it only when the
            // name popup hides, and CancelSignalHandler unbinds it before popping, so a cancel
            // dispatches no state change.
            UIManager.PopupManager.instance.popupHidden.Bind(PopupHiddenHandler);
        }

        private bool AreAllPaddockHorsesSick()
        {
            var paddockHorses = _horsesModel.GetPaddockHorses();

            // With no paddock horses the loop never runs and the method returns true, so the sick
            // popup is shown.
            for (int i = 0; i < paddockHorses.Count; i++)
                if(!paddockHorses[i].isSick)
                    return false;

            return true;
        }

        private void ManagePopupButtons(bool interactable)
        {
            _changeHorseNamePopupView = (ChangeHorseNamePopupView)UIManager.PopupManager.instance.GetView(PopupType.CHANGE_HORSE_NAME);
            _changeHorseNamePopupView.rideButton.interactable = interactable;
            _changeHorseNamePopupView.customizeButton.interactable = interactable;
        }

        private void OnRideButtonClickHandler(bool a)
        {
            _nextApplicationState = ApplicationState.IN_GAME;
            // Disabling both buttons first means a second click cannot start another rename and
            // switch while this one is pending.
            ManagePopupButtons(false);
            ManageNewHorse(true);
        }

        private void OnCustomizeButtonClickHandler(bool a)
        {
            _nextApplicationState = ApplicationState.STORE;
            ManagePopupButtons(false);
            ManageNewHorse(false);
        }

        private void CancelSignalHandler(int popupId)
        {
            // Because popupHidden is unbound before PopView, cancelling leaves the application
            // state unchanged.
            ManagePopupButtons(false);
            UIManager.PopupManager.instance.popupHidden.Unbind(PopupHiddenHandler);
            UIManager.PopupManager.instance.PopView();   
            _newHorse = null;
        }

        private void ManageNewHorse(bool forceCurrentHorseSwitch = false)
        {
            // The name is dispatched before any switch, using the trimmed text of the input field.
            ChangeName();
            if (!_newHorse.isInPaddock)
                SetNewHorseInPaddock(forceCurrentHorseSwitch);
            else
            {
                // For a horse already in the paddock, Ride makes it the current horse and
                // Customize leaves the current horse alone. The popup closes here, unlike the swap
                // path, where NewHorsePlacedHandler closes it.
                if (forceCurrentHorseSwitch)
                    Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_CURRENT_HORSE, _newHorse.id));
                UIManager.PopupManager.instance.PopView();
                _newHorse = null;
            }
        }

        private void SetNewHorseInPaddock(bool forceCurrentHorseSwitch)
        {
            var switchUintList = new System.Collections.Generic.List<uint>();
            uint otherHorseId = 0;

            // Ride swaps the new horse with the current horse; Customize swaps it with the weakest
            // available paddock horse.
            if (forceCurrentHorseSwitch)
                otherHorseId = _horsesModel.currentHorseId;
            else
                otherHorseId = GetLowestPaddockHorseId();
            // When every healthy paddock horse is training, the current horse makes room, as for Ride.
            if (otherHorseId == 0)
                otherHorseId = _horsesModel.currentHorseId;

            switchUintList.Add(_newHorse.id);
            switchUintList.Add(otherHorseId);

            // The new horse id is passed as an extra argument only when the current horse is the
            // one being swapped out.
            if (otherHorseId == _horsesModel.currentHorseId)
                Dispatcher.Dispatch(new StableEvent(StableEvent.SWITCH_STABLE_HORSES, switchUintList, _newHorse.id));
            else
                Dispatcher.Dispatch(new StableEvent(StableEvent.SWITCH_STABLE_HORSES, switchUintList));
        }

        private void NewHorsePlacedHandler(bool a)
        {
            // With no pending horse the stableUpdated signal is ignored, so stable updates outside
            // this flow do nothing here.
            if(_newHorse != null)
            {
                Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, _newHorse.id));
                UIManager.PopupManager.instance.PopView();   
                _newHorse = null;
            }
        }

        private void ChangeName()
        {
            _changeHorseNamePopupView = (ChangeHorseNamePopupView)UIManager.PopupManager.instance.GetView(PopupType.CHANGE_HORSE_NAME);
            string horseNewName = _changeHorseNamePopupView.nameInputField.text.Trim();
            Dispatcher.Dispatch(new HorseEvent(HorseEvent.SET_HORSE_NAME, _newHorse, horseNewName));
        }
        
        private uint GetLowestPaddockHorseId()
        {
            // A minScore of -1 marks that no candidate has been seen yet. For example, with A at
            // 10+20+30=60, B in training and C at 15+15+15=45, the result is C; on a tie the
            // earlier horse is kept because the test is strictly less than. The method returns 0
            // when no horse qualifies.
            int minScore = -1;
            uint horseId = 0;
            int score = 0;
            var paddockHorses = _horsesModel.GetPaddockHorses();

            for (int i = 0; i < paddockHorses.Count; i++)
            {
                var horse = paddockHorses[i];

                if (horse.isInTraining || horse.isSick)
                    continue;

                score = horse.jump + horse.speed + horse.stamina;

                if (minScore == -1 || score < minScore)
                {
                    minScore = score;
                    horseId = horse.id;
                }
            }

            return horseId;
        }

        private void ShowAllPaddockHorsesAreSickPopup()
        {
            UIManager.AbstractPopupView informativePopupView = UIManager.PopupManager.instance.PushView(PopupType.INFORMATIVE);

            // The translations asset is loaded only for these two lookups and unloaded once the
            // texts are set.
            _horseSickInformativePopupTranslations = Resources.Load<HorseSickInformativePopupTranslations>(HORSE_SICK_INFORMATIVE_POPUP_TRANSLATIONS);

            // The title text is upper-cased and the content text is not.
            informativePopupView.UpdateText(InformativePopupTranslations.TITLE, _langModel.GetText(_langModel.LoadFileFromName(_horseSickInformativePopupTranslations.ALL_PADDOCK_HORSES_ARE_SICK_TITLE_TUPLE.file), _horseSickInformativePopupTranslations.ALL_PADDOCK_HORSES_ARE_SICK_TITLE_TUPLE.key).ToUpper());

            informativePopupView.UpdateText(InformativePopupTranslations.CONTENT, _langModel.GetText(_langModel.LoadFileFromName(_horseSickInformativePopupTranslations.ALL_PADDOCK_HORSES_ARE_SICK_CONTENT_TUPLE.file), _horseSickInformativePopupTranslations.ALL_PADDOCK_HORSES_ARE_SICK_CONTENT_TUPLE.key));

            Resources.UnloadAsset(_horseSickInformativePopupTranslations);

            informativePopupView.validateSignal.Bind(CloseInformativePopup);
        }

        private void CloseInformativePopup(int uiPopupValidationType)
        {
            UIManager.PopupManager.instance.PopView();
            _newHorse = null;
        }

        private void PopupHiddenHandler(int popupId)
        {
            // popupHidden reports every popup, so only the name popup's hiding is acted on.
            if (popupId == PopupType.CHANGE_HORSE_NAME)
            {
                UIManager.PopupManager.instance.popupHidden.Unbind(PopupHiddenHandler);
                Dispatcher.Dispatch(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, _nextApplicationState));

                // Customize also opens the store on the horse item tab with the coat sub-state.
                if (_nextApplicationState == ApplicationState.STORE)
                {
                    Dispatcher.Dispatch(new InventoryUIEvent(InventoryUIEvent.CHANGE_STORE_MAIN_STATE, InventoryUIMainState.HORSE_ITEM_TAB));
                    Dispatcher.Dispatch(new InventoryUIEvent(InventoryUIEvent.CHANGE_STORE_SUB_STATE, InventoryUISubState.HORSE_COAT));
                }
            }
        }
        
        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void Destroy()
        {
            // Each unbind is guarded by HasCallback, so Destroy also works when a handler was
            // never bound or has already unbound itself.
            if(_langModel.stateChanged.HasCallback(LangModelStateChangedHandler))
                _langModel.stateChanged.Unbind(LangModelStateChangedHandler);

            if(_horsesModel.newHorseObtained.HasCallback(NewHorseObtainedHandler))
                _horsesModel.newHorseObtained.Unbind(NewHorseObtainedHandler);

            if(_horsesModel.stableUpdated.HasCallback(NewHorsePlacedHandler))
                _horsesModel.stableUpdated.Unbind(NewHorsePlacedHandler);
        }
    }
}
