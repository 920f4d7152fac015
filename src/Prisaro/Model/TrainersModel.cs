using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// The trainers; the training screens wait for it.
	/// </summary>
	public class TrainersModel : AbstractStateModel
	{
	}
}
