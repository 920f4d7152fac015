using UnityEngine;
using OwnionLang.Type;

namespace Prisaro.Asset
{
	/// <summary>
	/// The texts of the confirmation popups.
	/// </summary>
	public class BuyingConfirmationTranslations : ScriptableObject
	{
		public TranslationTuple LEAVE_ACTIVITY_TITLE_TUPLE;
	}
}
