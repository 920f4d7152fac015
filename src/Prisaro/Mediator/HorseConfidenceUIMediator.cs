/*
 * Displays the confidence of the current paddock horse as one active text label and a row of
 * filled or empty icons. It follows paddock-horse changes, moving its confidenceChanged
 * subscription from the old horse to the new one so that only one horse drives the display. Each
 * change, and the initial call in ModelsReady, redraws the whole row from the confidence value.
 */
using System;
using System.Collections.Generic;
using Ownion.Mediator;
using UnityEngine;
using UnityEngine.UI;
using Prisaro.Model;
using Ownion.Event;
using Prisaro.Event;
using Ownion.Type;
using Prisaro.Interface;
using Prisaro.Type;

namespace Prisaro.Mediator
{
    [AddComponentMenu("Scripts/Prisaro/Mediator/Paddock/HorseConfidenceUIMediator")]
    public class HorseConfidenceUIMediator : AbstractMediator
    {
        private IHorseModel _horsesModel;
        private Horse _currentPaddockHorse;

        [SerializeField]
        private List<Text> _confidenceText = new List<Text>();
        [SerializeField]
        private List<Image> _confidenceIcons = new List<Image>();
        /// <summary>
        /// Colours for icons at or beyond the confidence value and for icons below it.
        /// </summary>
        [SerializeField]
        private Color _emptyIconColor = new Color(0.1921f, 0.2431f, 0.3803f, 0.7411f);
        [SerializeField]
        private Color _filledIconColor = Color.white;

        public override void Initialize()
        {
            if (ModelExists<VisitingPaddockModel>())
                _horsesModel = WaitModel<VisitingPaddockModel>();
            else
                _horsesModel = WaitModel<HorsesModel>();
        }

        public override void Destroy()
        {
            if(_horsesModel != null)
            {
                _horsesModel.UnbindPaddockHorseChangedCallback(OnCurrentPaddockHorseChanged);
            }

            // Unbinds both the model callback and the subscription on the last horse shown.
            if(_currentPaddockHorse != null && _currentPaddockHorse.confidenceChanged.HasCallback(OnConfidenceChanged))
            {
                _currentPaddockHorse.confidenceChanged.Unbind(OnConfidenceChanged);
            }
        }

        public override void ModelsReady()
        {
            _horsesModel.BindPaddockHorseChangedCallback(OnCurrentPaddockHorseChanged);


            OnCurrentPaddockHorseChanged(_horsesModel.GetCurrentPaddockHorse());
        }

        private void OnCurrentPaddockHorseChanged(Horse currentPaddockHorse)
        {
            // The previous horse is unsubscribed first, so its later confidence changes no longer
            // redraw this view.
            if (_currentPaddockHorse != null)
            {
                _currentPaddockHorse.confidenceChanged.Unbind(OnConfidenceChanged);
            }

            _currentPaddockHorse = currentPaddockHorse;
            _currentPaddockHorse.confidenceChanged.Bind(OnConfidenceChanged);
            // Redraws at once instead of waiting for the new horse's next change.
            OnConfidenceChanged(_currentPaddockHorse.confidence);
        }

        private void OnConfidenceChanged(Int32 confidence)
        {
            
            for (var i = 0; i < _confidenceText.Count; i++)//The itteration is based on number of star ratings
            {
                // Only the label whose index equals the confidence is active; a confidence outside
                // the list's range leaves every label hidden.
                _confidenceText[i].gameObject.SetActive(i == confidence); //active on appropriate confidence text
            }
            for (var i = 0; i < _confidenceIcons.Count; i++)//The itteration is based on number of star ratings
            {
                // Example: confidence 3 with five icons gives indices 0 to 2 filled and 3 to 4
                // empty.
                _confidenceIcons[i].color = i < confidence ? _filledIconColor : _emptyIconColor;
            }
        }
    }
}
