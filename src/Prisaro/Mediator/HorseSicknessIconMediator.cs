/*
 * Shows every feedback object while the current paddock horse is sick and hides them otherwise;
 * the base class decides when this runs.
 */
using UnityEngine;
using Ownion.Mediator;
using Prisaro.Model;
using Prisaro.Type;
using Ownion.Event;
using UnityEngine.UI;

namespace Prisaro.Mediator
{
	public class HorseSicknessIconMediator : AbstractHorseStateFeedbackMediator
	{

		protected override void SetFeedback()
		{
			for (int i = 0; i < this._feedbacks.Count; i++)
			{
				this._feedbacks[i].SetActive(this._horsesModel.GetCurrentPaddockHorse().isSick);
			}
		}
	}
}
