using UnityEngine;
using UnityEngine.UI;

namespace Prisaro.View
{
	/// <summary>
	/// One slot of a pack offer: the thumbnail, the name and, above 0, the quantity.
	/// </summary>
	public class PackItemUI : MonoBehaviour
	{
		public Image thumbnail;
		public Text nameText;
		public Text quantityText;

		public void UpdateItem(Sprite sprite, string name, int quantity)
		{
			thumbnail.sprite = sprite;
			nameText.text = name;
			quantityText.text = quantity > 0 ? "x" + quantity : string.Empty;
		}
	}
}
