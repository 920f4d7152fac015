using UnityEngine;
using OwnionLang.Type;

namespace Prisaro.Asset
{
	/// <summary>
	/// The texts of the informative popup shown when every paddock horse is sick.
	/// </summary>
	public class HorseSickInformativePopupTranslations : ScriptableObject
	{
		public TranslationTuple ALL_PADDOCK_HORSES_ARE_SICK_TITLE_TUPLE;
		public TranslationTuple ALL_PADDOCK_HORSES_ARE_SICK_CONTENT_TUPLE;
	}
}
