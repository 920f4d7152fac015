using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// The game's cameras.
	/// </summary>
	public class CameraModel : AbstractStateModel
	{
	}
}
