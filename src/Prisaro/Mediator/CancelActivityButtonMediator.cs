/*
 * Runs a button that cancels the current activity after a confirmation popup. In the main context,
 * clickability follows the navigation model's current objective and the presence of the three
 * scenario services; in any other context the button is simply enabled. A click pushes the popup,
 * builds its title from a translation with the name of the activity found on the navigation stack
 * substituted in, and binds the popup's validate and cancel signals. Validating either dispatches
 * an activity cancel and re-evaluates the button (main context) or reloads the current map scene.
 */
using UnityEngine;
using UnityEngine.UI;

using OwnionLang.Model;
using OwnionLang.Type;
using Ownion.Mediator;
using Ownion.Context;
using Ownion.Event;

using UIManager;

using Prisaro.Model;
using Prisaro.Event;
using Prisaro.Type.Enum;
using Prisaro.Context;
using Prisaro.Asset;

using QuestTool.Type;

using System;
using Assets.Source.Service;
using System.Text;

namespace Prisaro.Mediator
{
	[RequireComponent(typeof(Button))]
    public class CancelActivityButtonMediator : AbstractMediator
    {
		[SerializeField]
		ActivityTranslations _activityTranslations;

        [SerializeField]
        BuyingConfirmationTranslations _buyingConfirmationTranslations;
		
		/// <summary>
		/// These three services are fetched by id only in the main context and stay null elsewhere.
		/// </summary>
		private ScenarioService			_challengeService;
		private ScenarioService			_questService;
		private ScenarioService     	_psQuestService;
        private LangModel               _langModel;
        private NavigationModel         _navigationModel;
        private Button                  _cancelActivityButton;
        /// <summary>
        /// Captured once in ModelsReady; it selects both the enablement rule and the action taken
        /// on validation.
        /// </summary>
        private System.Type             _contextType;
		
        public CancelActivityButtonMediator() : base()
        {
            
        }

        public override void Initialize ()
        {
            _cancelActivityButton = GetComponent<Button>();
			// Kept disabled until ModelsReady decides.
			_cancelActivityButton.interactable = false;

			_langModel = WaitModel<LangModel>();

			// We want to be sure that the navigationModel exists since in Quest Context it doesn't exists
			if(ModelExists<NavigationModel>())
			{
            	_navigationModel = GetModel<NavigationModel>();
			}
        }

        public override void ModelsReady ()
        {
            _contextType = ContextHandler.GetInstance().CurrentContext.GetType();
            _cancelActivityButton.onClick.AddListener(CancelActivity);

            if(_contextType == typeof(MainContext))
            {
				_challengeService		= GetServiceById<ScenarioService>(ScenarioService.CHALLENGE  );
				_questService			= GetServiceById<ScenarioService>(ScenarioService.STORY_QUEST);
				_psQuestService			= GetServiceById<ScenarioService>(ScenarioService.PS_QUEST   );
				// This value is immediately replaced by the ObjectiveChanged call below.
				_cancelActivityButton.interactable = _challengeService != null && _questService != null && _psQuestService != null; 
                _navigationModel.objectiveChanged.Bind(ObjectiveChanged);
                ObjectiveChanged(_navigationModel.CurrentObjective());
            }
            else
            {
                _cancelActivityButton.interactable = true;
            }
        }

        private	void	ObjectiveChanged(Objective objective)
        {
            if (objective != null)
            {
                // && binds tighter than ||, so the button is enabled when the quest service has a
                // running quest, or when the objective is a challenge, personality stamp or story
                // quest. Example: a competition objective with no running quest gives false.
                _cancelActivityButton.interactable = _questService != null && _questService.currentQuest != null && _questService.currentQuest.state == QuestTool.Enum.QuestState.RUNNING ||
                                                        objective.type == ObjectiveType.CHALLENGE || objective.type == ObjectiveType.PERSONNALITY_STAMPS || objective.type == ObjectiveType.STORY_QUEST;

                // A mandatory story quest overrides everything and disables the button; the cast
                // expects story-quest objectives to carry a StoryQuest.
                if (objective.type == ObjectiveType.STORY_QUEST && ((StoryQuest)objective.relatedActivity).mandatoryQuest)
                {
                    _cancelActivityButton.interactable = false;
                }
            }
            else
            {
                _cancelActivityButton.interactable = false;
            }
        }
		
		private void CancelActivity()
		{
			AbstractPopupView cancelPopup = UIManager.PopupManager.instance.PushView(27);
			
			TranslationTuple lastActivityTransTuple = null;

			bool containsChallenge = false;
			bool containsStoryQuest = false;
			bool containsPersonnalityStamp = false;

            // Outside the main context this model may be null, so the tuple stays null and the
            // placeholder is replaced with an empty string.
            if(_navigationModel != null)
			{
				containsChallenge = _navigationModel.StackContains(ObjectiveType.CHALLENGE);
				containsStoryQuest = _navigationModel.StackContains(ObjectiveType.STORY_QUEST);
                containsPersonnalityStamp = _navigationModel.StackContains(ObjectiveType.PERSONNALITY_STAMPS);

				lastActivityTransTuple = FindLastActivityOnStack(containsChallenge, containsStoryQuest, containsPersonnalityStamp);
			}
			
			// Adding the choosen activity
			StringBuilder sb = new StringBuilder();

			TranslationTuple translationName = _buyingConfirmationTranslations.LEAVE_ACTIVITY_TITLE_TUPLE;
			sb.Append(_langModel.GetText(_langModel.LoadFileFromName(translationName.file), translationName.key));
			// Every occurrence of the activity placeholder in the title text gets the localized
			// activity name.
			sb = sb.Replace(ActivityTranslations.ACTIVITY_VAR, lastActivityTransTuple != null ? _langModel.GetText(_langModel.LoadFileFromName(lastActivityTransTuple.file), lastActivityTransTuple.key) : String.Empty);

			cancelPopup.UpdateText("Title", sb.ToString().ToUpper());

			// Bound on each click, to the popup just pushed.
			cancelPopup.validateSignal.Bind(ValidatePopupHandler);
			cancelPopup.cancelSignal.Bind(CancelPopupHandler);
		}

		/// <summary>
		/// Picks the activity name. With a story quest on the stack, a challenge wins, then a
		/// personality stamp (bravery seal text), else the quest text. Without one, challenge, then
		/// stamp, else competition. Example: story quest plus challenge gives CHALLENGE_TUPLE; an
		/// empty stack gives COMPETITION_TUPLE.
		/// </summary>
		private TranslationTuple	FindLastActivityOnStack(bool containsChallenge, bool containsStoryQuest, bool containsPersonnalityStamp)
		{
			if (containsStoryQuest)
			{
				if (containsChallenge)
					return _activityTranslations.CHALLENGE_TUPLE;
				else if (containsPersonnalityStamp)
					return _activityTranslations.BRAVERY_SEAL_TUPLE;
				else
					return _activityTranslations.QUEST_TUPLE;
			}
			
			if (containsChallenge)
				return _activityTranslations.CHALLENGE_TUPLE;
			else if (containsPersonnalityStamp)
				return _activityTranslations.BRAVERY_SEAL_TUPLE;
			
			// We don't have any activity on the stack
					return _activityTranslations.COMPETITION_TUPLE;
		}
		
		private	void	ValidatePopupHandler(Int32 popupId)
		{
            // The popup is closed before any event is dispatched.
            PopupManager.instance.PopView();

            if(_contextType == typeof(MainContext))
            {
                Dispatcher.Dispatch(new ActivityEvent(ActivityEvent.CANCEL_ACTIVITIES));
                // Re-evaluates clickability against whatever objective remains after the cancel.
                ObjectiveChanged(_navigationModel.CurrentObjective());
            }
            else
            {
                Dispatcher.Dispatch(new LoadingSceneEvent(LoadingSceneEvent.LOAD_CURRENT_MAP_SCENE));
            }
		}
		
		private	void	CancelPopupHandler(Int32 popupId)
		{
			PopupManager.instance.PopView();
		}

		public override void Destroy()
		{
			base.Destroy();

			// Bound only in the main context, once ModelsReady ran.
			if (_navigationModel != null)
				_navigationModel.objectiveChanged.Unbind(ObjectiveChanged);
		}
    }
}
