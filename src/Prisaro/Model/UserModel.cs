using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// The player's settings and state: notifications, the medikit shield that keeps the horses
	/// from getting sick until sicknessShield (unix seconds), and the rider's gender.
	/// </summary>
	public class UserModel : AbstractStateModel
	{
		public bool enableNotification;
		public int sicknessShield;
		public int genderId;
	}
}
