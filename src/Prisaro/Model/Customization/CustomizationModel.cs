using System.Collections.Generic;
using Ownion.Model;
using Prisaro.Type.Customization;
using Signal;

namespace Prisaro.Model.Customization
{
	/// <summary>
	/// The customization sets by id, and who was last customized.
	/// </summary>
	public class CustomizationModel : AbstractStateModel
	{
		public Dictionary<int, CustomizationSet> customizationSets = new Dictionary<int, CustomizationSet>();
		public Signal<CustomizationOwner> horseCustomized = new Signal<CustomizationOwner>();
	}
}
