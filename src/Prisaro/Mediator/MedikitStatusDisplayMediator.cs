/*
 * Shows how long the user's sickness shield lasts and tints the medikit image. While the shield is
 * active the image is white and the text counts down. Otherwise the image takes the disabled
 * colour and the text is empty. In a visiting paddock the object deactivates itself and binds
 * nothing. SetUp runs at start when already in PADDOCK and again each time the state becomes
 * PADDOCK. Leaving that state disposes the timer.
 */
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Type;
using Ownion.Event;
using Ownion.Mediator;
using Ownion.Type;
using UnityEngine;
using UnityEngine.UI;
using UIManager;
using System;

namespace Prisaro.Mediator
{
    public class MedikitStatusDisplayMediator : AbstractMediator
    {
        [SerializeField]
        private Text _sicknessShieldText;

        private UserModel _userModel;
        private ApplicationModel _applicationModel;
        /// <summary>
        /// Counted down locally by one per timer tick instead of reading the clock again.
        /// </summary>
        private int _timeStampRemaining;
        private Timer _sicknessShieldTimer;
        public Image _medikitImage;
        public Color _disabledColor = Color.white;

        public override void Initialize()
        {
            if (ModelExists<VisitingPaddockModel>())
            {
                gameObject.SetActive(false);
                return;
            }

            _userModel = GetModel<UserModel>();
            _applicationModel = GetModel<ApplicationModel>();
            // Bound before the state check, so later entries into PADDOCK also run SetUp.
            _applicationModel.applicationStateChanged.Bind(ApplicationStateChangedHandler);

            if(_applicationModel.applicationState == ApplicationState.PADDOCK)
            {
                SetUp();
            }
        }

        private void ApplicationStateChangedHandler(ApplicationState state)
        {
            if(state == ApplicationState.PADDOCK)
            {
                SetUp();
            }
            else if(_sicknessShieldTimer != null)
            {
                _sicknessShieldTimer.Dispose();
            }
        }

        private void SetUp()
        {
            // The time is read once so that the comparison and the remaining time use the same
            // instant.
            int timeStampReference = Timestamp.now;

            // Disposing the previous timer keeps repeated entries into PADDOCK from leaving
            // several timers ticking.
            if (_sicknessShieldTimer != null)
            {
                _sicknessShieldTimer.Dispose();
            }

            if (_userModel.sicknessShield > timeStampReference)
            {
                _sicknessShieldTimer = new Timer(1, true);
                _sicknessShieldTimer.ticked.Bind(SicknessShieldTimerTickedHandler);
                _sicknessShieldTimer.Start();

                // For example, a shield ending at 1000 with now at 940 leaves 60, which is shown
                // formatted by GetFormatedTime.
                _timeStampRemaining = _userModel.sicknessShield - timeStampReference;
                _sicknessShieldText.text = StringFormatter.GetFormatedTime(_timeStampRemaining);
                _medikitImage.color = Color.white;
            }
            else
            {
                _sicknessShieldText.text = string.Empty;
                _medikitImage.color = _disabledColor;
            }
        }

        private void SicknessShieldTimerTickedHandler(Timer timer)
        {
            // At 1 remaining, a tick shows 0. The following tick stops the timer and leaves that
            // text in place.
            if(_timeStampRemaining > 0)
            {
                _timeStampRemaining -= 1;
                _sicknessShieldText.text = StringFormatter.GetFormatedTime(_timeStampRemaining);
            }
            else
            {
                _sicknessShieldTimer.Stop();
            }
        }

        /// <summary>
        /// Asks the store UI, through a dispatched event, to switch to the consumable tab.
        /// </summary>
        public void GoToShop()
        {
            Dispatcher.Dispatch(new InventoryUIEvent(Prisaro.Event.InventoryUIEvent.CHANGE_STORE_MAIN_STATE, Prisaro.Type.InventoryUIMainState.CONSUMABLE_TAB));
        }

        public override void Destroy()
        {
            base.Destroy();

            // _applicationModel is null when Initialize returned early in a visiting paddock.
            if (_applicationModel != null)
            {
                _applicationModel.applicationStateChanged.Unbind(ApplicationStateChangedHandler);
            }

            if (_sicknessShieldTimer != null)
            {
                _sicknessShieldTimer.Dispose();
            }
        }
    }
}
