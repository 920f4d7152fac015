using System.Collections.Generic;
using UnityEngine;
using Prisaro.Type.Enum;

namespace Prisaro.Type
{
	/// <summary>
	/// Where each rider item's texture lies in the rider's composited texture: x, y give the offset
	/// and z, w the size, as 0-1 fractions of the texture. The grid has two rows of two cells.
	/// </summary>
	public static class TextureGrid
	{
		private static readonly Dictionary<ItemSubCategoryType, Vector4> GRID_INFOS = new Dictionary<ItemSubCategoryType, Vector4>
		{
			{ ItemSubCategoryType.HELMET, new Vector4(0f, 0.5f, 0.5f, 0.5f) },
			{ ItemSubCategoryType.JACKET, new Vector4(0.5f, 0.5f, 0.5f, 0.5f) },
			{ ItemSubCategoryType.PANTS, new Vector4(0f, 0f, 0.5f, 0.5f) },
			{ ItemSubCategoryType.BOOTS, new Vector4(0.5f, 0f, 0.5f, 0.5f) }
		};

		/// <summary>
		/// A sub-category outside the grid gets an empty region.
		/// </summary>
		public static Vector4 GetItemSubCategoryGridInfos(ItemSubCategoryType subCategory)
		{
			Vector4 infos;
			return GRID_INFOS.TryGetValue(subCategory, out infos) ? infos : Vector4.zero;
		}
	}
}
