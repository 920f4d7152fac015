/*
 * Lets paddock screens read horses and follow their changes without knowing whose horses they are.
 * HorsesModel implements it for the player's horses. VisitingPaddockModel, whose isVisitingScene
 * returns true, implements it for a visited paddock.
 */
using System;
using System.Collections.Generic;
using Prisaro.Type;

namespace Prisaro.Interface
{
	/// <summary>
	/// The horses that a paddock shows: the player's own, or another player's when visiting.
	/// </summary>
	public interface IHorseModel
	{
		bool isVisitingScene { get; }

		List<Horse> GetPaddockHorses();
		List<Horse> GetStableHorses();
		Horse GetCurrentPaddockHorse();
		Horse GetCurrentHorse();
		Horse GetNextPaddockHorse();
		Horse GetPreviousPaddockHorse();
		Horse GetFirstVisibleHorse();
		/// <summary>
		/// HorsesModel compares only the two stored ids.
		/// </summary>
		bool IsPaddockHorseEqualsCurrentHorse();

		void BindPaddockHorseChangedCallback(Action<Horse> callback);
		void UnbindPaddockHorseChangedCallback(Action<Horse> callback);
		void BindHorseChangedCallback(Action<Horse> callback);
		void UnbindHorseChangedCallback(Action<Horse> callback);
		void BindNewHorseObtainedCallback(Action<Horse> callback);
		void UnbindNewHorseObtainedCallback(Action<Horse> callback);
	}
}
