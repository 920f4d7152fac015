using System.Collections.Generic;
using UnityEngine;
using OwnionLang.Type;
using Prisaro.Type.Enum;

namespace Prisaro.Asset
{
	/// <summary>
	/// The name of each item category: translations holds one tuple a category, in the order of
	/// the enum.
	/// </summary>
	public class ItemCategoryTranslations<T> : ScriptableObject where T : struct, System.Enum
	{
		public List<TranslationTuple> translations = new List<TranslationTuple>();

		public Dictionary<T, TranslationTuple> translationKeysByItemCategory
		{
			get
			{
				Dictionary<T, TranslationTuple> byCategory = new Dictionary<T, TranslationTuple>();
				T[] categories = (T[])System.Enum.GetValues(typeof(T));
				for (int i = 0; i < categories.Length && i < translations.Count; i++)
					byCategory[categories[i]] = translations[i];
				return byCategory;
			}
		}
	}

	public class ItemMainCategoryTranslations : ItemCategoryTranslations<ItemMainCategoryType>
	{
	}

	public class ItemSubCategoryTranslations : ItemCategoryTranslations<ItemSubCategoryType>
	{
	}
}
