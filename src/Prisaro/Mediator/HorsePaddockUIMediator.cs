/*
 * Drives the paddock screen. It shows the stats of the current paddock horse, pages through
 * paddock horses by swipe or by buttons, and lets the player make the shown horse the current one.
 * Initialize takes the visiting paddock model in place of the horses model when one exists, and
 * registers a swipe input zone that starts disabled. ModelsReady sets up the buttons for a
 * visiting or own scene, then hands over to the application-state handler. That handler binds the
 * horse callbacks on entering PADDOCK and unbinds the paddock callback and disables input on
 * leaving. Swipes and buttons only dispatch switch events; the display refreshes when the model
 * calls back.
 */
using Prisaro.Asset;
using Prisaro.Event;
using Prisaro.Helper;
using Prisaro.Interface;
using Prisaro.Model;
using Prisaro.Model.Customization;
using Prisaro.Type;
using Prisaro.Type.Customization;
using Ownion.Event;
using Ownion.Mediator;
using Ownion.Type;
using OwnionLang.Model;
using OwnionLang.Type;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIManager;
using UIManager.InputSystem;
using UIManager.Shape;
using System.Text;

namespace Prisaro.Mediator
{
	[AddComponentMenu("Scripts/Prisaro/Mediator/Paddock/HorsePaddockUIMediator"), RequireComponent(typeof(Canvas))]
	public class HorsePaddockUIMediator : AbstractMediator
	{
		/// <summary>
		/// This label and the next five receive the current paddock horse's stat values and the
		/// tier maximum in OnCurrentPaddockHorseChanged.
		/// </summary>
		public Text _stamina;

		public Text _jump;

		public Text _speed;

		public Text _maxStamina;

		public Text _maxJump;

		public Text _maxSpeed;

		/// <summary>
		/// These fill images use the horse's completion values as their fill amount.
		/// </summary>
		public Image _jumpCircle;

		public Image _speedCircle;

		public Image _staminaCircle;

        /// <summary>
        /// Set on the component, not from a model: when true, ModelsReady enables the canvas
        /// directly and binds no application-state handler.
        /// </summary>
        public bool isVisiting;

        public Assets.Source.View.Layout.PaginationBulletLayout horseLayout;
        public Button selectButton;
        public GameObject trainingImage;
        [SerializeField]
		[Space]
		private Button _leftMenuInventoryButton;

		[SerializeField]
		private Button _leftMenuStableButton;

		[SerializeField]
		private Button _leftMenuGroomingButton;

		[SerializeField]
		private Button _leftMenuAchievmentButton;

		[SerializeField]
		[Space]
		private ActivityTranslations _activityTranslations;

		[SerializeField]
		private BuyingConfirmationTranslations _buyingConfirmationTranslations;

		private ApplicationModel _applicationModel;

		private CameraModel _cameraModel;

		private CustomizationModel _customizationModel;

		private IHorseModel _horsesModel;

		private InputModel _inputModel;

		private LangModel _langModel;

		private NavigationModel _navigationModel;

		private List<uint> _paddockHorseIds = new List<uint>();

		/// <summary>
		/// Stays -1 until Initialize asks InputZoneIdProvider for an id.
		/// </summary>
		private int _inputZoneId = -1;

		private Canvas _canvas;

		private InputZone _inputZone;

		/// <summary>
		/// Swipe tracking: x at press, horizontal travel since press, and the frame of the press.
		/// </summary>
		private float _pressedX;

		private float _deltaX;

		private int _frameId;

		/// <summary>
		/// Every object in this list is shown or hidden to match the sickness of the current
		/// paddock horse.
		/// </summary>
		public List<GameObject> sickFeedback = new List<GameObject>();

		protected ToggleGroup _toggleGroup;

		public override void Initialize()
		{
			this._applicationModel = base.GetModel<ApplicationModel>();
			this._cameraModel = base.GetModel<CameraModel>();
			this._customizationModel = base.WaitModel<CustomizationModel>();
			this._inputModel = base.GetModel<InputModel>();
			this._langModel = base.WaitModel<LangModel>();
			this._navigationModel = base.GetModel<NavigationModel>();
			if (base.ModelExists<VisitingPaddockModel>())
			{
				this._horsesModel = base.WaitModel<VisitingPaddockModel>();
			}
			else
			{
				this._horsesModel = base.WaitModel<HorsesModel>();
			}
			// The rect is given in values below 1 and is scaled by the screen width and height
			// before registration.
			RectShape inputZoneShape = new RectShape(new Rect(0.19f, 0.31f, 0.675f, 0.46f));
			inputZoneShape.Scale(Screen.width, Screen.height);
			this._inputZoneId = InputZoneIdProvider.GetNextInputZoneId();
			this._inputZone = InputEngine.instance.RegisterInputZone(this._inputZoneId, inputZoneShape, 6, true, 0);
			this._inputModel.RegisterInputZone(Prisaro.Model.InputZoneEnum.PADDOCK, this._inputZoneId);
			this._inputZone.inputPressed.Bind(new Action<Vector2>(this.InputPressedHandler));
			this._inputZone.inputMoved.Bind(new Action<Vector2>(this.InputMovedHandler));
			this._inputZone.inputReleased.Bind(new Action<bool>(this.InputReleasedHandler));
			// Starts disabled; swiping is enabled later only when there are at least two paddock
			// horses.
			InputEngine.instance.DisableInputZone(this._inputZoneId);
			this._canvas = base.GetComponent<Canvas>();
			// Stays off until ModelsReady or the horse callbacks decide whether selecting makes
			// sense.
			this.selectButton.interactable = false;
			// Healing changes isSick, so the event triggers a redraw of the current paddock horse.
			base.Dispatcher.BindCallback(HorseEvent.HEAL_HORSE, new Action<IEvent>(this.HorseHealedHandler));
		}

		public override void Destroy()
		{
			// Each handler is unbound only when its model exists and, for the first two, only when
			// the callback is actually bound.
			if (this._applicationModel != null && this._applicationModel.applicationStateChanged.HasCallback(new Action<ApplicationState>(this.ApplicationStateChangedHandler)))
			{
				this._applicationModel.applicationStateChanged.Unbind(new Action<ApplicationState>(this.ApplicationStateChangedHandler));
			}
			if (this._customizationModel != null && this._customizationModel.horseCustomized.HasCallback(new Action<CustomizationOwner>(this.OnHorseCustomized)))
			{
				this._customizationModel.horseCustomized.Unbind(new Action<CustomizationOwner>(this.OnHorseCustomized));
			}
			if (this._horsesModel != null)
			{
				this._horsesModel.UnbindPaddockHorseChangedCallback(new Action<Horse>(this.OnCurrentPaddockHorseChanged));
				this._horsesModel.UnbindHorseChangedCallback(new Action<Horse>(this.OnCurrentHorseChanged));
                this._horsesModel.UnbindNewHorseObtainedCallback(new Action<Horse>(this.NewHorsesObtainedHandler));
            }
			base.Dispatcher.UnbindCallback(HorseEvent.HEAL_HORSE, new Action<IEvent>(this.HorseHealedHandler));
		}

		public override void ModelsReady()
		{
            List<Horse> paddockHorses = this._horsesModel.GetPaddockHorses();
			for (int i = 0; i < paddockHorses.Count; i++)
			{
				this._paddockHorseIds.Add(paddockHorses[i].id);
            }
			// In a visiting scene only the grooming menu stays usable and the select button is
			// hidden.
			if (!this._horsesModel.isVisitingScene)
			{
				this.selectButton.interactable = this._horsesModel.IsPaddockHorseEqualsCurrentHorse();
			}
			else
			{
				this._leftMenuInventoryButton.interactable = false;
				this._leftMenuStableButton.interactable = false;
				this._leftMenuAchievmentButton.interactable = false;
				this._leftMenuGroomingButton.interactable = true;
				this.selectButton.gameObject.SetActive(false);
			}
			// With a single horse there is nothing to swipe to, so the zone stays disabled.
			if (paddockHorses.Count > 1)
			{
				InputEngine.instance.EnableInputZone(this._inputZoneId);
			}

            // Stable access needs the player's own scene and at least one horse in the stable.
            this._leftMenuStableButton.interactable = (!this._horsesModel.isVisitingScene && this._horsesModel.GetStableHorses().Count > 0);
      
            if (!this.isVisiting)
            {
                this._applicationModel.applicationStateChanged.Bind(new Action<ApplicationState>(this.ApplicationStateChangedHandler));
                this.ApplicationStateChangedHandler(this._applicationModel.applicationState);
            }
            else
            {
                this._canvas.enabled = true;
            }
            // A newly obtained horse changes the paddock list, so the state handler runs again to
            // refresh the page count and buttons.
            this._horsesModel.BindNewHorseObtainedCallback(new Action<Horse>(this.NewHorsesObtainedHandler));
        }

        private void NewHorsesObtainedHandler(Horse horse)
        {
            this.ApplicationStateChangedHandler(this._applicationModel.applicationState);
        }

        private void ApplicationStateChangedHandler(ApplicationState state)
		{
			// Entering PADDOCK rebuilds the pagination. IndexOf returns -1 when the current
			// paddock horse is not in the list.
			if (state == ApplicationState.PADDOCK)
			{
                List<Horse> paddockHorses = this._horsesModel.GetPaddockHorses();
                Horse currentPaddockHorse = this._horsesModel.GetCurrentPaddockHorse();
                this.horseLayout.SetNumPages(paddockHorses.Count);
                this.horseLayout.SetSelectedIndex(paddockHorses.IndexOf(currentPaddockHorse));
                this._horsesModel.BindPaddockHorseChangedCallback(new Action<Horse>(this.OnCurrentPaddockHorseChanged));
				// Direct calls after each Bind fill the stats and the select button at once
				// instead of waiting for the next change.
				this.OnCurrentPaddockHorseChanged(currentPaddockHorse);
				this._horsesModel.BindHorseChangedCallback(new Action<Horse>(this.OnCurrentHorseChanged));
				this.OnCurrentHorseChanged(this._horsesModel.GetCurrentHorse());
				if (paddockHorses.Count > 1)
				{
					InputEngine.instance.EnableInputZone(this._inputZoneId);
                }
                this._leftMenuStableButton.interactable = (!this._horsesModel.isVisitingScene && this._horsesModel.GetStableHorses().Count > 0);
            }
            else if (state != ApplicationState.PADDOCK)
			{
				this._horsesModel.UnbindPaddockHorseChangedCallback(new Action<Horse>(this.OnCurrentPaddockHorseChanged));
				InputEngine.instance.DisableInputZone(this._inputZoneId);
			}
		}

		private void OnCurrentPaddockHorseChanged(Horse currentPaddockHorse)
		{
            this.horseLayout.SetSelectedIndex(this._horsesModel.GetPaddockHorses().IndexOf(currentPaddockHorse));
            this._stamina.text = currentPaddockHorse.stamina.ToString();
			this._jump.text = currentPaddockHorse.jump.ToString();
			this._speed.text = currentPaddockHorse.speed.ToString();
			this._staminaCircle.fillAmount = currentPaddockHorse.staminaCompletion;
			this._jumpCircle.fillAmount = currentPaddockHorse.jumpCompletion;
			this._speedCircle.fillAmount = currentPaddockHorse.speedCompletion;
			// A single tier maximum is shown for all three stats, as "/N" with N from
			// GetMaxStatFromTier.
			this._maxJump.text = string.Format("/{0}", Horse.GetMaxStatFromTier(currentPaddockHorse.tier));
			this._maxSpeed.text = this._maxJump.text;
			this._maxStamina.text = this._maxJump.text;
			for (int i = 0; i < this.sickFeedback.Count; i++)
			{
				this.sickFeedback[i].SetActive(currentPaddockHorse.isSick);
			}
			this.trainingImage.gameObject.SetActive(currentPaddockHorse.isInTraining);
			// Selecting is possible only for a horse that is neither in training nor already the
			// current horse.
			this.selectButton.interactable = (!currentPaddockHorse.isInTraining && !this._horsesModel.IsPaddockHorseEqualsCurrentHorse());
		}

		private void OnCurrentHorseChanged(Horse currentHorse)
		{
			// The argument is not used. The button state is worked out again from the paddock
			// horse, whose status it depends on.
			this.selectButton.interactable = (!this._horsesModel.GetCurrentPaddockHorse().isInTraining && !this._horsesModel.IsPaddockHorseEqualsCurrentHorse());
		}

		private void HorseHealedHandler(IEvent evt)
		{
			this.OnCurrentPaddockHorseChanged(this._horsesModel.GetCurrentPaddockHorse());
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

		/// <summary>
		/// A swipe counts only when the release comes less than 60 frames after the press and the
		/// travel is more than 50 units. For example, a press at x=400 and a last move at x=320
		/// give deltaX = -80, which leads to the next horse. Resetting deltaX keeps a later tap
		/// without movement from repeating the last swipe.
		/// </summary>
		private void InputReleasedHandler(bool releasedInside)
		{
			if (Time.frameCount - this._frameId < 60)
			{
				if (this._deltaX < -50f)
				{
					this.OnNextHorse();
				}
				else if (this._deltaX > 50f)
				{
					this.OnPreviousHorse();
				}
			}
			this._deltaX = 0f;
		}

		public void OnNextHorse()
		{
			Horse nextPaddockHorse = this._horsesModel.GetNextPaddockHorse();
			// This only requests the switch. The labels and pagination update when the model
			// reports the new paddock horse through OnCurrentPaddockHorseChanged.
			base.Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, nextPaddockHorse.id));
		}

		public void OnPreviousHorse()
		{
			Horse previousPaddockHorse = this._horsesModel.GetPreviousPaddockHorse();
			base.Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_PADDOCK_HORSE, previousPaddockHorse.id));
		}

		public void OnSelectHorse()
		{
			// Nothing happens when the shown horse is already the current one.
			if (!this._horsesModel.IsPaddockHorseEqualsCurrentHorse())
			{
				bool containsChallenge = false;
				bool containsStoryQuest = false;
				bool containsPersonnalityStamp = false;
				// Without a navigation model no activity is detected, and the horse is switched
				// without a popup.
				if (this._navigationModel != null)
				{
					containsChallenge = this._navigationModel.StackContains(ObjectiveType.CHALLENGE);
					containsStoryQuest = this._navigationModel.StackContains(ObjectiveType.STORY_QUEST);
					containsPersonnalityStamp = this._navigationModel.StackContains(ObjectiveType.PERSONNALITY_STAMPS);
				}
				if (containsChallenge || containsStoryQuest || containsPersonnalityStamp)
				{
					AbstractPopupView abstractPopupView = PopupManager.instance.PushView(27);
					StringBuilder stringBuilder = new StringBuilder();
					TranslationTuple translationTuple = LeaveActivitiesHelper.FindLastActivityOnStack(this._activityTranslations, containsChallenge, containsStoryQuest, containsPersonnalityStamp);
					// The title comes from the leave-activity translation. Its ACTIVITY_VAR
					// placeholder is then replaced with the translated name of the last activity
					// found on the stack, and the whole title is upper-cased.
					stringBuilder.Append(this._langModel.GetText(this._langModel.LoadFileFromName(this._buyingConfirmationTranslations.LEAVE_ACTIVITY_TITLE_TUPLE.file), this._buyingConfirmationTranslations.LEAVE_ACTIVITY_TITLE_TUPLE.key));
					stringBuilder = stringBuilder.Replace(ActivityTranslations.ACTIVITY_VAR, this._langModel.GetText(this._langModel.LoadFileFromName(translationTuple.file), translationTuple.key));
					abstractPopupView.UpdateText("Title", stringBuilder.ToString().ToUpper());
					// Cancel only closes the popup. Validate closes it, cancels the running
					// activities and then switches the horse.
					abstractPopupView.cancelSignal.Bind(new Action<int>(this.CancelLeavePopupHandler));
					abstractPopupView.validateSignal.Bind(new Action<int>(this.ValidatePopupHandler));
				}
				else
				{
					this.SwitchHorse();
				}
			}
		}

		private void SwitchHorse()
		{
			// Turned off at once so a second press cannot dispatch the switch twice. The horse
			// callbacks turn it on again when appropriate.
			this.selectButton.interactable = false;
			base.Dispatcher.Dispatch(new MVCEvent(PlayerEvent.START_BRAKE_FULL));
			// The brake event is dispatched before the switch, in that order.
			base.Dispatcher.Dispatch(new MVCEvent<uint>(PlayerEvent.SWITCH_CURRENT_HORSE, this._horsesModel.GetCurrentPaddockHorse().id));
		}

		private void CancelLeavePopupHandler(int popupId)
		{
			PopupManager.instance.PopView();
		}

		private void ValidatePopupHandler(int popupId)
		{
			PopupManager.instance.PopView();
			base.Dispatcher.Dispatch(new ActivityEvent(ActivityEvent.CANCEL_ACTIVITIES));
			this.SwitchHorse();
		}

		private void OnHorseCustomized(CustomizationOwner owner)
		{
			// Only customization of the shown paddock horse matters. The handler unbinds itself on
			// the first match, so it reacts once per binding.
			if (owner.uniqueId == this._horsesModel.GetCurrentPaddockHorse().id)
			{
				this._customizationModel.horseCustomized.Unbind(new Action<CustomizationOwner>(this.OnHorseCustomized));
				if (this._horsesModel.GetCurrentPaddockHorse().isInTraining)
				{
					this.selectButton.interactable = false;
				}
				else
				{
					this.selectButton.interactable = !this._horsesModel.IsPaddockHorseEqualsCurrentHorse();
				}
			}
		}
	}
}
