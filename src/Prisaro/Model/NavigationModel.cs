using System.Collections.Generic;
using Ownion.Model;
using Signal;

namespace Prisaro.Model
{
	/// <summary>
	/// The stack of the player's objectives; the current one is on top.
	/// </summary>
	public class NavigationModel : AbstractStateModel
	{
		public Signal<Objective> objectiveChanged = new Signal<Objective>();

		private List<Objective> _objectives = new List<Objective>();

		public void PushObjective(Objective objective)
		{
			_objectives.Add(objective);
			objectiveChanged.Execute(objective);
		}

		/// <summary>
		/// Drops every objective: the activities are left.
		/// </summary>
		public void CancelActivities()
		{
			_objectives.Clear();
			objectiveChanged.Execute(null);
		}

		public bool StackContains(ObjectiveType type)
		{
			return _objectives.Exists(objective => objective.type == type);
		}

		/// <summary>
		/// Null when the stack is empty.
		/// </summary>
		public Objective CurrentObjective()
		{
			return _objectives.Count > 0 ? _objectives[_objectives.Count - 1] : null;
		}
	}
}
