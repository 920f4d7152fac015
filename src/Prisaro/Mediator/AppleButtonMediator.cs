/*
 * Drives the apple button in the paddock. It shows how many apples are in the inventory, enables
 * the button only when that count is above zero, and counts down the sickness shield of a healthy
 * horse. Initialize picks the horse model, and ModelsReady binds to paddock-horse changes,
 * application state and inventory add/remove, each of which funnels into RefreshDisplay or the
 * horse handler. One countdown timer and its remaining value are shared across these handlers, and
 * every new setup replaces the previous timer. Destroy unbinds everything that ModelsReady bound.
 */
using UnityEngine.UI;
using UnityEngine;

using System;

using Ownion.Mediator;
using Ownion.Event;
using Fentanor.Type;
using Ownion.Type;

using Prisaro.Event;
using Prisaro.Interface;
using Prisaro.Model;
using Prisaro.Type;
using Prisaro.Type.Enum;
using Prisaro.Asset;


namespace Prisaro.Mediator
{
    public class AppleButtonMediator : AbstractMediator
    {
        /// <summary>
        /// Payload of the store-state change dispatched by GoToShop.
        /// </summary>
        private InventoryUIMainState _mainState;

        public Button appleButton;

        [SerializeField]
        Text _sicknessShieldText = null;
        [SerializeField]
        Text _count;

        private IHorseModel _horsesModel;
        private InventoryModel _inventoryModel;
        private ApplicationModel _applicationModel;
        /// <summary>
        /// At most one live countdown, because SetUpSicknessShieldTimer disposes the previous timer
        /// before creating a new one.
        /// </summary>
        private Timer _sicknessShieldTimer;
        /// <summary>
        /// Shield time left, computed as the horse's shield timestamp minus now and then decreased
        /// by one on each tick.
        /// </summary>
        private Int32 _timeStampRemaining;
        /// <summary>
        /// Cached apple quantity, set only in RefreshDisplay. The horse handler reads it to decide
        /// whether the button is clickable, so it is stale until a refresh runs.
        /// </summary>
        private Int32 _appleCount;
        private Horse _currentHorse;

        public AppleButtonMediator() : base()
        {

        }

        public override void Initialize()
        {
            _applicationModel = GetModel<ApplicationModel>();
            // The visiting-paddock model wins when it exists, otherwise the player's horses model
            // is used; both are used only through IHorseModel.
            _inventoryModel = WaitModel<InventoryModel>();

            if (ModelExists<VisitingPaddockModel>())
                _horsesModel = WaitModel<VisitingPaddockModel>();
            else
                _horsesModel = WaitModel<HorsesModel>();
        }

        public override void ModelsReady()
        {
            // In a visiting scene the object is hidden, but the bindings below are still made.
            if (_horsesModel.isVisitingScene)
            {
                gameObject.SetActive(false);
            }

            _horsesModel.BindPaddockHorseChangedCallback(CurrentPaddockHorseChangedHandler);

            _applicationModel.applicationStateChanged.Bind(ApplicationStateChangedHandler);
            // Run once now so the display matches the current state without waiting for a change
            // event.
            ApplicationStateChangedHandler(_applicationModel.applicationState);

            _inventoryModel.itemAdded.Bind(OnItemAdded);
            _inventoryModel.itemRemoved.Bind(OnItemRemoved);
        }

        private void ApplicationStateChangedHandler(ApplicationState state)
        {
            // Only the paddock state refreshes the count; any other state disposes the countdown
            // so it stops ticking off screen.
            if (state == ApplicationState.PADDOCK)
                this.RefreshDisplay();
            else if (_sicknessShieldTimer != null)
                _sicknessShieldTimer.Dispose();
        }

        private void RefreshDisplay()
        {
            _appleCount = _inventoryModel.GetItemQuantity(SicknessModel.APPLE_ID);
            _count.text = _appleCount.ToString();
            // Re-running the horse handler with the first visible horse re-evaluates button state
            // and shield countdown against the fresh count.
            this.CurrentPaddockHorseChangedHandler(_horsesModel.GetFirstVisibleHorse());
        }

        private void OnItemAdded(Fentanor.Type.Tuple<uint, SourceType> itemTuple)
        {
            // v0 carries the item id; additions of other items are ignored.
            if (itemTuple.v0 == SicknessModel.APPLE_ID)
            {
                RefreshDisplay();
            }
        }

        private void OnItemRemoved(uint itemId)
        {
            if (itemId == SicknessModel.APPLE_ID)
            {
                RefreshDisplay();
            }
        }

        private void CurrentPaddockHorseChangedHandler(Horse horse)
        {
            // A count of 0 disables the button; any positive count enables it.
            if (_appleCount > 0)
                appleButton.interactable = true;
            else
                appleButton.interactable = false;

            // A sick horse has no running shield countdown, so the timer is disposed; a healthy
            // one gets a fresh countdown.
            if (horse.isSick)
            {
                if (_sicknessShieldTimer != null)
                    _sicknessShieldTimer.Dispose();
            }
            else
            {
                SetUpSicknessShieldTimer(horse);
            }

            // Remembered for GiveApple, which checks whether this horse is sick.
            _currentHorse = horse;
        }

        private void SetUpSicknessShieldTimer(Horse horse)
        {
            Int32 timestampNow = Timestamp.now;

            if (_sicknessShieldTimer != null)
                _sicknessShieldTimer.Dispose();

            // Example: shield 1000, now 940 gives 60 remaining, shown formatted, and a ticking
            // timer. A shield at or before now clears the text and starts no timer.
            if (horse.sicknessShield > timestampNow)
            {
                _sicknessShieldTimer = new Timer(1f, true);
                _sicknessShieldTimer.ticked.Bind(SicknessShieldTimerTickedHandler);
                _sicknessShieldTimer.Start();


                _timeStampRemaining = horse.sicknessShield - timestampNow;
                if (_sicknessShieldText != null)
                    _sicknessShieldText.text = UIManager.StringFormatter.GetFormatedTime(_timeStampRemaining, false, false);
            }
            else if (_sicknessShieldText != null)
                _sicknessShieldText.text = String.Empty;
        }

        private void SicknessShieldTimerTickedHandler(Timer timer)
        {
            // At zero the timer is stopped rather than disposed, and the text keeps its last
            // value.
            if (_timeStampRemaining > 0)
            {
                _timeStampRemaining--;
                if (_sicknessShieldText != null)
                    _sicknessShieldText.text = UIManager.StringFormatter.GetFormatedTime(_timeStampRemaining, false, false);
            }
            else
                _sicknessShieldTimer.Stop();
        }

        public void GiveApple()
        {
            // Clicking with a healthy horse does nothing. The heal event and the new countdown use
            // the model's current paddock horse rather than _currentHorse.
            if (_currentHorse.isSick)
            {
                Dispatcher.Dispatch(new MVCEvent<UInt32>(HorseEvent.HEAL_HORSE, _horsesModel.GetCurrentPaddockHorse().id));

                // Player stats are refreshed only when the paddock horse is also the model's
                // current horse.
                if (_horsesModel.IsPaddockHorseEqualsCurrentHorse())
                {
                    Dispatcher.Dispatch(new MVCEvent<Boolean>(PlayerEvent.UPDATE_STATS, true));
                }

                SetUpSicknessShieldTimer(_horsesModel.GetCurrentPaddockHorse());
            }
        }

        public void GoToShop()
        {
            Dispatcher.Dispatch(new InventoryUIEvent(InventoryUIEvent.CHANGE_STORE_MAIN_STATE, _mainState));
        }

        public override void Destroy()
        {
            // Each unbind is guarded because Initialize or ModelsReady may not have run, leaving
            // models null or callbacks unbound.
            base.Destroy();

            if (_applicationModel != null && _applicationModel.applicationStateChanged.HasCallback(ApplicationStateChangedHandler))
            {
                _applicationModel.applicationStateChanged.Unbind(ApplicationStateChangedHandler);
            }

            if (_horsesModel != null)
            {
                _horsesModel.UnbindPaddockHorseChangedCallback(CurrentPaddockHorseChangedHandler);
            }

            if (_inventoryModel != null)
            {
                if (_inventoryModel.itemAdded.HasCallback(OnItemAdded))
                {
                    _inventoryModel.itemAdded.Unbind(OnItemAdded);
                }

                if (_inventoryModel.itemRemoved.HasCallback(OnItemRemoved))
                {
                    _inventoryModel.itemRemoved.Unbind(OnItemRemoved);
                }
            }

            if(_sicknessShieldTimer != null)
            {
                _sicknessShieldTimer.Dispose();
            }
        }
    }
}
