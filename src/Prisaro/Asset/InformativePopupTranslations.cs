using UnityEngine;

namespace Prisaro.Asset
{
	/// <summary>
	/// The texts of an informative popup, by the name of their object in the popup.
	/// </summary>
	public class InformativePopupTranslations : ScriptableObject
	{
		public static readonly string TITLE = "Title";
		public static readonly string CONTENT = "Content";
	}
}
