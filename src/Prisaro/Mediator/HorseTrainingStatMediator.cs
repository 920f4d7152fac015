/*
 * Drives one horse-stat gauge in the Unity UI for the current paddock horse: a stat name label, a
 * two-digit value with a "/max" text, a fill bar, a sickness icon and optional training-preview
 * overlays. Initialize fetches the models, and ModelsReady binds the handlers and runs each once
 * so the display starts in sync. The chosen stat decides which skill-point getter the
 * GetSkillpoint delegate points at, and the other handlers read through that delegate. Application
 * state changes clear the preview and refresh from the horse. In the level-choice state they also
 * attach the level handler, which picks between preview, current level and plain display, and
 * Destroy detaches the callbacks.
 */
using OwnionLang.Model;
using OwnionLang.Type;
using Ownion.Mediator;
using Ownion.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using Prisaro.Model;
using Prisaro.Type.Enum;
using Prisaro.Type;

namespace Prisaro.Mediator
{
    public class HorseTrainingStatMediator : AbstractMediator
    {
        private HorsesModel _horsesModel;
        private PassiveTrainingModel _passiveTrainingModel;
        private ApplicationModel _applicationModel;
        private TrainersModel _trainersModel;
        private LangModel _langModel;

        /// <summary>
        /// Assigned by TrainingTypeChangedHandler to one of the three skill-point getters; it stays
        /// null until that handler has run, so every method that invokes it depends on that call
        /// coming first.
        /// </summary>
        private Func<int> GetSkillpoint;

        /// <summary>
        /// When true, the stat follows the training choice held by PassiveTrainingModel instead of
        /// the serialized _horseStat, and the training-level handler may be bound for this
        /// instance.
        /// </summary>
        [SerializeField] private bool _useSelectedTraining = false;
        /// <summary>
        /// When true, level changes show the next-level preview; this flag is checked before
        /// _useSelectedTraining in TrainingLevelChangedHandler.
        /// </summary>
        [SerializeField] private bool _isTrainingPreview = false;
        [SerializeField] private HorseStatEnum _horseStat;
        [SerializeField] private Text _statValueText;
        [SerializeField] private Text _maxStatValueText;
        [SerializeField] private Text _statNameText;
        [SerializeField] private Image _statProgressValueImage;
        [SerializeField] private Image _statTrainingPreviewImage;
        [SerializeField] private Image _statTrainingPreviewOverflowImage;
        [SerializeField] private Image _statTrainingPreviewOverflowFinalImage;

        [SerializeField] private Image _skicknessImage;

        [SerializeField] private Image _statUpImage;

        [Header("Stat Jump Trad")]
        [SerializeField] private TranslationTuple _jumpStatTrad;
        [Header("Stat Speed Trad")]
        [SerializeField] private TranslationTuple _speedStatTrad;
        [Header("Stat Stamina Trad")]
        [SerializeField] private TranslationTuple _staminaStatTrad;

        /// <summary>
        /// Applied to the value text while a preview is shown; HideTrainingPreview switches back to
        /// the default colour below.
        /// </summary>
        [SerializeField] private Color _statValueTextPreviewColor = default(Color);
        [SerializeField] private Color _statValueTextDefaultColor = default(Color);

        public override void Initialize()
        {
            _horsesModel = WaitModel<HorsesModel>();
            _passiveTrainingModel = GetModel<PassiveTrainingModel>();
            _applicationModel = GetModel<ApplicationModel>();
            _trainersModel = WaitModel<TrainersModel>();
            _langModel = WaitModel<LangModel>();
        }

        public override void ModelsReady()
        {
            if (_useSelectedTraining)
            {
                _passiveTrainingModel.trainingTypeChanged.Bind(TrainingTypeChangedHandler);
                // Called once directly so GetSkillpoint and the name label are set from the
                // current selection before the paddock handler below reads them.
                TrainingTypeChangedHandler(_passiveTrainingModel.currentSelectedTraining);
            }
            else
            {
                // Instances with a fixed stat still need this call, since it is the only place
                // GetSkillpoint is assigned.
                TrainingTypeChangedHandler(_horseStat);
            }

            _horsesModel.BindPaddockHorseChangedCallback(CurrentPaddockHorseChangeHandler);
            _applicationModel.applicationStateChanged.Bind(ApplicationStateChangeHandler);
            // The initial refreshes come after the stat setup above because both paths end up
            // invoking GetSkillpoint.
            CurrentPaddockHorseChangeHandler(_horsesModel.GetCurrentPaddockHorse());
            ApplicationStateChangeHandler(_applicationModel.applicationState);
        }

        /// <summary>
        /// Handle training type choice change
        /// Change to selected stat from choice (jump, speed, stamina)
        /// Update the stat text
        /// </summary>
        /// <param name="horseStat"></param>
        private void TrainingTypeChangedHandler(HorseStatEnum horseStat)
        {
            // Overwrites the serialized stat, so later handlers and the selection comparison in
            // ApplicationStateChangeHandler see the new choice.
            _horseStat = horseStat;

            TranslationTuple statName = null;

            switch (_horseStat)
            {
                case HorseStatEnum.JUMP:
                    GetSkillpoint = GetJumpSkillpoint;
                    statName = _jumpStatTrad;
                    break;
                case HorseStatEnum.SPEED:
                    GetSkillpoint = GetSpeedSkillpoint;
                    statName = _speedStatTrad;
                    break;
                case HorseStatEnum.STAMINA:
                    GetSkillpoint = GetStaminaSkillpoint;
                    statName = _staminaStatTrad;
                    break;
            }

            // Loads the translation file named by the chosen tuple and looks up its key; statName
            // is only set for the three handled stats.
            _statNameText.text = _langModel.GetText(_langModel.LoadFileFromName(statName.file), statName.key);
        }

        /// <summary>
        /// Update UI for current paddock horse
        /// </summary>
        /// <param name="horse"></param>
        private void CurrentPaddockHorseChangeHandler(Horse horse)
        {
            // While the training model reports busy, the refresh is skipped and the previous
            // values stay on screen.
            if(_passiveTrainingModel.busy) return;

            int stat = 0;

            switch (_horseStat)
            {
                case HorseStatEnum.JUMP:
                    stat = horse.jump;
                    break;
                case HorseStatEnum.SPEED:
                    stat = horse.speed;
                    break;
                case HorseStatEnum.STAMINA:
                    stat = horse.stamina;
                    break;
            }

            // "00" pads to at least two digits, e.g. 7 shows as "07" and 12 as "12".
            _statValueText.text = stat.ToString("00");
            // The maximum depends on the horse's own tier, so each tier shows its own cap.
            _maxStatValueText.text = "/" + Horse.GetMaxStatFromTier(horse.tier).ToString("00");

            // Cacher le texte "/40" s'il atteignt le règne final
            _maxStatValueText.gameObject.SetActive(stat < Horse.GetMaxStatFromTier(Horse.GetMaxTier()));

            // The bar is computed from skill points read through GetSkillpoint, which reads the
            // current paddock horse rather than the horse argument, and is forced to 0 while the
            // horse is sick.
            _statProgressValueImage.fillAmount = !horse.isSick ? Horse.ComputeCurrentCompletion(
                    Horse.ComputeStat(GetSkillpoint()),
                    GetSkillpoint()
                )
                : 0;

            _skicknessImage.enabled = horse.isSick;
        }

        /// <summary>
        /// Based on training level preview, show different UI
        /// </summary>
        /// <param name="level"></param>
        private void TrainingLevelChangedHandler(int level)
        {
            // The preview flag wins over the selected-training flag; the level argument is not
            // read, and each branch re-reads the horse's skill points instead.
            if (_isTrainingPreview)
            {
                ShowTrainingPreview();
            }
            else if (_useSelectedTraining)
            {
                ShowTrainingCurrentLevel();
            }
            else
            {
                HideTrainingPreview();
            }
        }

        /// <summary>
        /// Show current trained level value
        /// </summary>
        private void ShowTrainingCurrentLevel()
        {
            int stat = GetSkillpoint();
            // Converts the raw skill points into a displayed level with Horse.ComputeStat; the
            // text then shows this level rather than the horse's stored stat field.
            int realStat = Horse.ComputeStat(stat);

            _statValueText.text = realStat.ToString("00");
            _maxStatValueText.text = "/" + Horse.GetMaxStatFromTier(_horsesModel.GetCurrentPaddockHorse().tier).ToString("00");

            // Cacher le texte "/40" s'il atteignt le règne final
            _maxStatValueText.gameObject.SetActive(realStat < Horse.GetMaxStatFromTier(Horse.GetMaxTier()));

            _statProgressValueImage.fillAmount = Horse.ComputeCurrentCompletion(Horse.ComputeStat(GetSkillpoint()), GetSkillpoint());
        }

        /// <summary>
        /// Show training preview value
        /// </summary>
        private void ShowTrainingPreview()
        {
            // The preview adds the points Horse.ComputeSkillPointToNextLevel gives for the current
            // level and point total, and then converts the sum back into a level.
            int horseCurrentSkillPoint = GetSkillpoint();
            int horseCurrentStat = Horse.ComputeStat(horseCurrentSkillPoint);
            int skillPointToAdd = Horse.ComputeSkillPointToNextLevel(horseCurrentStat, horseCurrentSkillPoint);
            int trainingStat = horseCurrentSkillPoint + skillPointToAdd;
            int realTrainingStat = Horse.ComputeStat(trainingStat);

            // At the tier cap nothing is previewed, and the early return leaves the gauges as they
            // were.
            if (horseCurrentStat == Horse.GetMaxStatFromTier(_horsesModel.GetCurrentPaddockHorse().tier)) return;

            // If the projected level passes the tier cap, both the level and the point total are
            // clamped to that cap's threshold, so the preview bar stops at the cap.
            if (realTrainingStat > Horse.GetMaxStatFromTier(_horsesModel.GetCurrentPaddockHorse().tier))
            {
                realTrainingStat = Horse.GetMaxStatFromTier(_horsesModel.GetCurrentPaddockHorse().tier);
                trainingStat = Horse.GetSkillPointFromLevel(Horse.GetMaxStatFromTier(_horsesModel.GetCurrentPaddockHorse().tier));
            }

            // Préparation des jauges de préview
            _statProgressValueImage.fillAmount = Horse.ComputeCurrentCompletion(horseCurrentStat, horseCurrentSkillPoint);

            _statTrainingPreviewImage.fillAmount = Horse.ComputeCurrentCompletion(horseCurrentStat, trainingStat);
            _statTrainingPreviewImage.enabled = true;

            // Overflow overlays are hidden in this preview path.
            _statTrainingPreviewOverflowImage.enabled = false;
            _statTrainingPreviewOverflowFinalImage.enabled = false;

            // Set full value
            _statValueText.text = (realTrainingStat).ToString("00");
            _statValueText.color = _statValueTextPreviewColor;

            // Activer le texte "/40" s'il n'atteint pas le règne final
            _maxStatValueText.gameObject.SetActive(realTrainingStat < Horse.GetMaxStatFromTier(Horse.GetMaxTier()));

            // Activer les flèches vertes
            _statUpImage.enabled = true;
        }

        /// <summary>
        /// Turns off the preview bar, the overflow image and the green arrows, then shows the level
        /// derived from the skill points in the default colour.
        /// </summary>
        private void HideTrainingPreview()
        {
            _statTrainingPreviewImage.enabled = false;
            _statTrainingPreviewOverflowImage.enabled = false;
            _statUpImage.enabled = false;

            _statValueText.text = Horse.ComputeStat(GetSkillpoint()).ToString("00");
            _statValueText.color = _statValueTextDefaultColor;
        }

        /// <summary>
        /// Get jump skill point value
        /// </summary>
        /// <returns></returns>
        private int GetJumpSkillpoint()
        {
            // Reads the current paddock horse on every call, so the delegate follows horse changes
            // without being reassigned.
            return _horsesModel.GetCurrentPaddockHorse().jumpSkillPoint;
        }

        /// <summary>
        /// Get speed skill point value
        /// </summary>
        /// <returns></returns>
        private int GetSpeedSkillpoint()
        {
            return _horsesModel.GetCurrentPaddockHorse().speedSkillPoint;
        }

        /// <summary>
        /// Get stamina skill point value
        /// </summary>
        /// <returns></returns>
        private int GetStaminaSkillpoint()
        {
            return _horsesModel.GetCurrentPaddockHorse().staminaSkillPoint;
        }

        /// <summary>
        /// Handle change of application state
        /// </summary>
        /// <param name="state"></param>
        private void ApplicationStateChangeHandler(ApplicationState state)
        {
            // Every state change starts from a cleared preview before the state-specific refresh.
            HideTrainingPreview();

            if (state == ApplicationState.TRAINING_LEVEL_CHOICE)
            {
                CurrentPaddockHorseChangeHandler(_horsesModel.GetCurrentPaddockHorse());

                // Binds only when this instance tracks the selected training, its stat matches the
                // current selection and the handler is not already attached; the HasCallback check
                // prevents a double binding when this state is entered again.
                if (_horseStat != _passiveTrainingModel.currentSelectedTraining
                    || _passiveTrainingModel.trainingLevelChanged.HasCallback(TrainingLevelChangedHandler)
                    || !_useSelectedTraining)
                    return;

                _passiveTrainingModel.trainingLevelChanged.Bind(TrainingLevelChangedHandler);
                // Applies the currently selected level at once instead of waiting for the next
                // level change.
                TrainingLevelChangedHandler(_passiveTrainingModel.selectedLevelTraining);
            }
            else if (state == ApplicationState.TRAINING_CHOICE)
            {
                CurrentPaddockHorseChangeHandler(_horsesModel.GetCurrentPaddockHorse());

                // Going back to the training choice detaches the level handler, so the gauge
                // ignores level changes until the level-choice state binds it again.
                if (_passiveTrainingModel.trainingLevelChanged.HasCallback(TrainingLevelChangedHandler))
                {
                    _passiveTrainingModel.trainingLevelChanged.Unbind(TrainingLevelChangedHandler);
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            // Nothing was bound if Initialize never ran.
            if (_horsesModel != null)
            {
                _horsesModel.UnbindPaddockHorseChangedCallback(CurrentPaddockHorseChangeHandler);
                _applicationModel.applicationStateChanged.Unbind(ApplicationStateChangeHandler);
                _passiveTrainingModel.trainingTypeChanged.Unbind(TrainingTypeChangedHandler);
                // The level handler is unbound here as well, because leaving through Destroy skips
                // the TRAINING_CHOICE branch that normally removes it.
                _passiveTrainingModel.trainingLevelChanged.Unbind(TrainingLevelChangedHandler);
            }
        }
    }
}
