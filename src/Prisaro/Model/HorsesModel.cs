using System;
using System.Collections.Generic;
using Ownion.Model;
using Prisaro.Interface;
using Prisaro.Type;
using Signal;

namespace Prisaro.Model
{
	/// <summary>
	/// The player's horses: those in the paddock and those in the stable, the current horse (the
	/// one ridden) and the current paddock horse (the one shown in the paddock).
	/// </summary>
	public class HorsesModel : AbstractStateModel, IHorseModel
	{
		public Signal<Horse> newHorseObtained = new Signal<Horse>();
		public Signal<bool> stableUpdated = new Signal<bool>();
		public uint currentHorseId;

		private List<Horse> _horses = new List<Horse>();
		private uint _currentPaddockHorseId;
		private Signal<Horse> _paddockHorseChanged = new Signal<Horse>();
		private Signal<Horse> _horseChanged = new Signal<Horse>();

		public virtual bool isVisitingScene { get { return false; } }

		/// <summary>
		/// Takes the horses of a server reply, leaving out those that failed to parse (null). The
		/// paddock shows the current horse, or the first paddock horse when it is in the stable.
		/// </summary>
		public void SetHorses(List<Horse> horses, uint currentHorseId)
		{
			_horses = horses.FindAll(horse => horse != null);
			this.currentHorseId = currentHorseId;
			Horse currentHorse = GetCurrentHorse();
			List<Horse> paddockHorses = GetPaddockHorses();
			if (currentHorse != null && currentHorse.isInPaddock)
				_currentPaddockHorseId = currentHorse.id;
			else if (paddockHorses.Count > 0)
				_currentPaddockHorseId = paddockHorses[0].id;
		}

		/// <summary>
		/// A horse the player has just obtained.
		/// </summary>
		public void AddHorse(Horse horse)
		{
			_horses.Add(horse);
			newHorseObtained.Execute(horse);
		}

		public Horse GetHorseById(uint id)
		{
			return _horses.Find(horse => horse.id == id);
		}

		public void SetCurrentPaddockHorse(uint id)
		{
			_currentPaddockHorseId = id;
			_paddockHorseChanged.Execute(GetCurrentPaddockHorse());
		}

		public void SetCurrentHorse(uint id)
		{
			currentHorseId = id;
			_horseChanged.Execute(GetCurrentHorse());
		}

		public List<Horse> GetPaddockHorses()
		{
			return _horses.FindAll(horse => horse.isInPaddock);
		}

		public List<Horse> GetStableHorses()
		{
			return _horses.FindAll(horse => !horse.isInPaddock);
		}

		public Horse GetCurrentPaddockHorse()
		{
			return GetHorseById(_currentPaddockHorseId);
		}

		public Horse GetCurrentHorse()
		{
			return GetHorseById(currentHorseId);
		}

		/// <summary>
		/// The horse shown on entering the paddock.
		/// </summary>
		public Horse GetFirstVisibleHorse()
		{
			return GetCurrentPaddockHorse();
		}

		/// <summary>
		/// The paddock horses follow each other in a loop: after the last comes the first.
		/// </summary>
		public Horse GetNextPaddockHorse()
		{
			return GetPaddockHorse(1);
		}

		public Horse GetPreviousPaddockHorse()
		{
			return GetPaddockHorse(-1);
		}

		private Horse GetPaddockHorse(int offset)
		{
			List<Horse> paddockHorses = GetPaddockHorses();
			int index = paddockHorses.IndexOf(GetCurrentPaddockHorse()) + offset;
			return paddockHorses[(index + paddockHorses.Count) % paddockHorses.Count];
		}

		public bool IsPaddockHorseEqualsCurrentHorse()
		{
			return _currentPaddockHorseId == currentHorseId;
		}

		public void BindPaddockHorseChangedCallback(Action<Horse> callback)
		{
			_paddockHorseChanged.Bind(callback);
		}

		public void UnbindPaddockHorseChangedCallback(Action<Horse> callback)
		{
			_paddockHorseChanged.Unbind(callback);
		}

		public void BindHorseChangedCallback(Action<Horse> callback)
		{
			_horseChanged.Bind(callback);
		}

		public void UnbindHorseChangedCallback(Action<Horse> callback)
		{
			_horseChanged.Unbind(callback);
		}

		public void BindNewHorseObtainedCallback(Action<Horse> callback)
		{
			newHorseObtained.Bind(callback);
		}

		public void UnbindNewHorseObtainedCallback(Action<Horse> callback)
		{
			newHorseObtained.Unbind(callback);
		}
	}
}
