/*
 * Switches the user's notification setting. A click dispatches the negation of the model's current
 * flag, and the yes/no labels show whichever value the model holds.
 */
using System;

using Ownion.Mediator;
using Ownion.Event;
using Prisaro.Event;
using Prisaro.Model;

using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prisaro.Mediator
{
	[RequireComponent (typeof(Button))]
	public class EnableNotificationButtonMediator : AbstractMediator
	{
		[SerializeField]
		Text _yesOption;

		[SerializeField]
		Text _noOption;
		
		private UserModel _userModel;
		private Button _switchValueButton;
		
		public EnableNotificationButtonMediator () : base()
		{
		}

		public override void Initialize()
		{
			_switchValueButton = GetComponent<Button> ();
			_userModel = WaitModel<UserModel> ();
			
		}

		public override void ModelsReady()
		{
			UpdateUI ();
            _switchValueButton.onClick.AddListener (SwitchValue);

		}

		private void SwitchValue()
		{
            Dispatcher.Dispatch(new MVCEvent<Boolean>(UserEvent.SET_ENABLE_NOTIFICATION, !_userModel.enableNotification));
            // Reads the flag back from the model after the dispatch, so the labels show whatever
            // the model holds at that point.
            UpdateUI();
		}

		private void UpdateUI()
		{
			// Exactly one of the two labels is visible at a time.
			_yesOption.gameObject.SetActive(_userModel.enableNotification);
			_noOption.gameObject.SetActive(!_userModel.enableNotification);
		}




	}
}
