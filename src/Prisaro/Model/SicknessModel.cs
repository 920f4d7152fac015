using System.Collections.Generic;
using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// The items that cure sickness: an apple heals one horse, a medikit shields all of them for a
	/// while. The model is busy while a cure is being applied.
	/// </summary>
	public class SicknessModel : AbstractStateModel
	{
		public static readonly uint APPLE_ID = 1;
		public static readonly List<uint> MEDIKIT_IDS = new List<uint> { 2, 3 };

		/// <summary>
		/// Seconds of shield that a healed horse gets, and that a medikit adds.
		/// </summary>
		public static readonly int APPLE_SHIELD_DURATION = 3600;
		public static readonly int MEDIKIT_SHIELD_DURATION = 86400;
	}
}
