namespace Prisaro.Model
{
	/// <summary>
	/// The horses of another player's paddock, being visited. Bound only in a visiting scene: its
	/// presence switches the paddock screens to visiting mode.
	/// </summary>
	public class VisitingPaddockModel : HorsesModel
	{
		public override bool isVisitingScene { get { return true; } }
	}
}
