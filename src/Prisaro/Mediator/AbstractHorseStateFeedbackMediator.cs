/*
 * Keeps a set of feedback objects in step with the current paddock horse. Subclasses decide what
 * the objects show in SetFeedback, and this base decides when that runs. Once the models are ready
 * it listens for paddock-horse changes and application-state changes. It calls both handlers once
 * straight away so the feedback matches the state at start. Destroy removes both bindings again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ownion.Mediator;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Mediator
{
    public abstract class AbstractHorseStateFeedbackMediator : AbstractMediator
    {
        /// <summary>
        /// Protected so that SetFeedback in subclasses can read the current paddock horse from it.
        /// </summary>
        protected HorsesModel _horsesModel;
        private ApplicationModel _applicationModel;
        [SerializeField]
        protected List<GameObject> _feedbacks = new List<GameObject>();

        public override void Initialize()
        {
            this._horsesModel = base.WaitModel<HorsesModel>();
            this._applicationModel = base.GetModel<ApplicationModel>();
        }

        public override void ModelsReady()
        {
            this._horsesModel.BindPaddockHorseChangedCallback(new Action<Horse>(this.PaddockHorseChangedHandler));
            // An immediate call so the feedback reflects the horse already shown, without waiting
            // for the first change.
            this.PaddockHorseChangedHandler(this._horsesModel.GetCurrentPaddockHorse());
            this._applicationModel.applicationStateChanged.Bind(new Action<ApplicationState>(this.ApplicationStateChangedHandler));
            this.ApplicationStateChangedHandler(this._applicationModel.applicationState);
        }

        private void PaddockHorseChangedHandler(Horse horse)
        {
            SetFeedback();
        }

        private void ApplicationStateChangedHandler(ApplicationState applicationState)
        {
            // Other states are ignored here. A change of paddock horse still refreshes the
            // feedback through PaddockHorseChangedHandler whatever the state.
            if(applicationState == ApplicationState.TRAINING_CHOICE || applicationState == ApplicationState.TRAINING_LEVEL_CHOICE)
            {
                SetFeedback();
            }
        }

        /// <summary>
        /// Runs from ModelsReady onwards, so _horsesModel is set whenever an implementation reads
        /// it.
        /// </summary>
        protected abstract void SetFeedback();

        public override void Destroy()
        {
            base.Destroy();

            // Nothing was bound if Initialize never ran.
            if (this._horsesModel != null)
            {
                this._horsesModel.UnbindPaddockHorseChangedCallback(new Action<Horse>(this.PaddockHorseChangedHandler));
                this._applicationModel.applicationStateChanged.Unbind(new Action<ApplicationState>(this.ApplicationStateChangedHandler));
            }
        }
    }
}
