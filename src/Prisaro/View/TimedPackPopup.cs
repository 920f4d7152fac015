using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIManager;
using OwnionLang.Type;
using Prisaro.Asset;
using Prisaro.Type;

namespace Prisaro.View
{
	/// <summary>
	/// The offer of a timed pack: its title, picture and items, the price from the store, the bonus
	/// panel and the time left; validate buys it, cancel declines it.
	/// </summary>
	public class TimedPackPopup : AbstractPopupView
	{
		public List<PackItemUI> packItemUIs = new List<PackItemUI>();
		public TranslationTuple equusTranslatationTuple;
		public TranslationTuple gemsTranslationTuple;
		public ItemMainCategoryTranslations itemMainCategoryTranslations;
		public ItemSubCategoryTranslations itemSubCategoryTranslations;

		public Text titleText;
		public Image image;
		public Text priceText;
		public Text pourcentText;
		public GameObject bonusPanel;
		public Text powerUpText;
		public Text superPowerText;
		public Text timerText;

		public void SetTitle(string title)
		{
			titleText.text = title;
		}

		public void SetImage(Sprite sprite)
		{
			image.sprite = sprite;
		}

		public void SetBonusPanelVisibility(bool visible)
		{
			bonusPanel.SetActive(visible);
		}

		public void UpdatePrice(Price price, int pourcent)
		{
			priceText.text = price.formattedRealCurrency;
			pourcentText.text = pourcent + "%";
		}

		public void UpdatePowerUp(uint powerUpEffect, uint superPowerEffect)
		{
			powerUpText.text = "+" + powerUpEffect;
			superPowerText.text = "+" + superPowerEffect;
		}

		/// <summary>
		/// The seconds left before the offer ends.
		/// </summary>
		public void UpdateTimer(int seconds)
		{
			timerText.text = StringFormatter.GetFormatedTime(seconds);
		}

		public void SetInteractable(bool interactable)
		{
			validateButton.interactable = interactable;
			cancelButton.interactable = interactable;
		}
	}
}
