/*
 * Registers a swipe zone on the screen, keeps it disabled until the application enters the state
 * chosen in the inspector, and then turns sideways drags into requests to switch the paddock
 * horse. Initialize registers the zone and binds its press, move and release events. ModelsReady
 * binds the state callback and applies the current state at once. Entering the trigger state sizes
 * the pagination bullets to the paddock horse count and makes them follow paddock horse changes,
 * while any other state unbinds that callback and disables the zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ownion.Event;
using Ownion.Mediator;
using Ownion.Type;
using UIManager.InputSystem;
using UIManager.Shape;
using Prisaro.Model;
using Assets.Source.View.Layout;
using Prisaro.Type;
using Prisaro.Event;

namespace Prisaro.Mediator
{
    /// <summary>
    /// Swipe navigation between paddock horses, active only in the application state set in the
    /// inspector.
    /// </summary>
    public class PaddockHorseNavigationMediator : AbstractMediator
    {
        [SerializeField]
        private PaginationBulletLayout _horseLayout;
        [SerializeField, Tooltip("Application State where this mediator as to be active.")]
        private ApplicationState _applicationStateTriger;
        [Tooltip("Input Zone Enum of the navigation."), SerializeField]
        private InputZoneEnum _inputZoneEnumNavigation;
        private HorsesModel _horsesModel;
        private ApplicationModel _applicationModel;
        private InputModel _inputModel;
        private InputZone _inputZone;
        /// <summary>
        /// The three gesture fields below are shared by the press, move and release handlers, which
        /// must run in that order. If no move event arrives, _deltaX stays 0, so a plain tap
        /// switches nothing.
        /// </summary>
        private float _pressedX;
        private float _deltaX;
        private int _frameId;
        /// <summary>
        /// Stays -1 until Initialize takes the next id from the provider.
        /// </summary>
        private int _inputZoneId = -1;

        public override void Initialize()
        {
            this._horsesModel = base.WaitModel<HorsesModel>();
            this._applicationModel = base.GetModel<ApplicationModel>();
            this._inputModel = base.GetModel<InputModel>();
            // Uses the same screen fraction rectangle as the paddock screen: 19% and 31% from the
            // origin, 67.5% by 46% of the screen.
            RectShape inputZoneShape = new RectShape(new Rect(0.19f, 0.31f, 0.675f, 0.46f));
            inputZoneShape.Scale(Screen.width, Screen.height);
            this._inputZoneId = InputZoneIdProvider.GetNextInputZoneId();
            this._inputZone = InputEngine.instance.RegisterInputZone(this._inputZoneId, inputZoneShape, 6, true, 0);
            // Records the zone id in InputModel under the enum set in the inspector.
            this._inputModel.RegisterInputZone(_inputZoneEnumNavigation, this._inputZoneId);
            this._inputZone.inputPressed.Bind(new Action<Vector2>(this.InputPressedHandler));
            this._inputZone.inputMoved.Bind(new Action<Vector2>(this.InputMovedHandler));
            this._inputZone.inputReleased.Bind(new Action<bool>(this.InputReleasedHandler));
            // Disabled right after registration; only the state handler enables it, on entering
            // the trigger state.
            InputEngine.instance.DisableInputZone(this._inputZoneId);
        }

        public override void ModelsReady()
        {
            this._applicationModel.applicationStateChanged.Bind(new Action<ApplicationState>(this.ApplicationStateChangedHandler));
            // Called once by hand so a mediator created while already in the trigger state is
            // enabled without waiting for a state change.
            this.ApplicationStateChangedHandler(this._applicationModel.applicationState);
        }
        private void ApplicationStateChangedHandler(ApplicationState state)
        {
            // Unlike the paddock screen, this enables the zone with any number of horses.
            if (state == _applicationStateTriger)
            {
                List<Horse> paddockHorses = this._horsesModel.GetPaddockHorses();
                 Horse currentPaddockHorse = this._horsesModel.GetCurrentPaddockHorse();
                this._horseLayout.SetNumPages(paddockHorses.Count);
                // IndexOf gives -1 when the current paddock horse is not in the list, and that
                // value is passed on unchanged.
                this._horseLayout.SetSelectedIndex(paddockHorses.IndexOf(currentPaddockHorse));
                // Bound on every entry into the trigger state and unbound on every other state, so
                // the bullets only track changes while this screen is active.
                this._horsesModel.BindPaddockHorseChangedCallback(new Action<Horse>(this.OnCurrentPaddockHorseChanged));
                this.OnCurrentPaddockHorseChanged(currentPaddockHorse);
                InputEngine.instance.EnableInputZone(this._inputZoneId);
            }
            else
            {
                this._horsesModel.UnbindPaddockHorseChangedCallback(new Action<Horse>(this.OnCurrentPaddockHorseChanged));
                InputEngine.instance.DisableInputZone(this._inputZoneId);
            }
        }

        private void OnCurrentPaddockHorseChanged(Horse currentPaddockHorse)
        {
            // The list is read again on each change, so the bullet follows the horse's current
            // position, for example index 2 for the third horse.
            this._horseLayout.SetSelectedIndex(this._horsesModel.GetPaddockHorses().IndexOf(currentPaddockHorse));
        }

        private void InputPressedHandler(Vector2 position)
        {
            this._pressedX = position.x;
            this._frameId = Time.frameCount;
        }

        private void InputMovedHandler(Vector2 newPosition)
        {
            this._deltaX = newPosition.x - this._pressedX;
        }

        private void InputReleasedHandler(bool releasedInside)
        {
            // Swipe rule: released within 60 frames of the press and more than 50 pixels sideways.
            // A left drag goes to the next horse and a right drag to the previous one.
            if (Time.frameCount - this._frameId < 60)
            {
                // Example: a press at x=400 and a move to x=320 give a delta of -80; released 20
                // frames later, this requests the next horse.
                if (this._deltaX < -50f)
                {
                    this.OnNextHorse();
                }
                else if (this._deltaX > 50f)
                {
                    this.OnPreviousHorse();
                }
            }
            // The delta is cleared on every release, so a tap after a drag does not reuse the old
            // distance.
            this._deltaX = 0f;
        }

        public void OnNextHorse()
        {
            Horse nextPaddockHorse = this._horsesModel.GetNextPaddockHorse();
            // Only the id is dispatched here; the bullets move later, when the model reports the
            // paddock horse change.
            base.Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, nextPaddockHorse.id));
        }

        public void OnPreviousHorse()
        {
            Horse previousPaddockHorse = this._horsesModel.GetPreviousPaddockHorse();
            base.Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, previousPaddockHorse.id));
        }
    }
}
