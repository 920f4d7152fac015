using System.Collections.Generic;
using Ownion.Model;

namespace Prisaro.Model
{
	public enum InputZoneEnum
	{
		PADDOCK
	}

	/// <summary>
	/// The input zone id that each part of the screen registered.
	/// </summary>
	public class InputModel : AbstractStateModel
	{
		private Dictionary<InputZoneEnum, int> _inputZoneIds = new Dictionary<InputZoneEnum, int>();

		public void RegisterInputZone(InputZoneEnum inputZone, int inputZoneId)
		{
			_inputZoneIds[inputZone] = inputZoneId;
		}
	}
}
