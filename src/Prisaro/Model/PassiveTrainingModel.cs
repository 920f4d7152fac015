using Ownion.Model;
using Prisaro.Type.Enum;
using Signal;

namespace Prisaro.Model
{
	/// <summary>
	/// The training chosen for the paddock horse: its stat and level; busy while a training is
	/// being sent.
	/// </summary>
	public class PassiveTrainingModel : AbstractStateModel
	{
		public bool busy;
		public HorseStatEnum currentSelectedTraining;
		public int selectedLevelTraining;
		public Signal<HorseStatEnum> trainingTypeChanged = new Signal<HorseStatEnum>();
		public Signal<int> trainingLevelChanged = new Signal<int>();
	}
}
