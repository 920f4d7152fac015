using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Source.View.Layout
{
	/// <summary>
	/// One bullet a page, the selected one coloured; -1 selects none.
	/// </summary>
	public class PaginationBulletLayout : MonoBehaviour
	{
		public List<Image> bullets = new List<Image>();
		public Color selectedColor = Color.white;
		public Color unselectedColor = Color.gray;

		private int _numPages;
		private int _selectedIndex = -1;

		public int numPages { get { return _numPages; } }
		public int selectedIndex { get { return _selectedIndex; } }

		/// <summary>
		/// Shows as many bullets as pages.
		/// </summary>
		public void SetNumPages(int numPages)
		{
			_numPages = numPages;
			for (int i = 0; i < bullets.Count; i++)
				bullets[i].gameObject.SetActive(i < numPages);
			SetSelectedIndex(_selectedIndex);
		}

		public void SetSelectedIndex(int index)
		{
			_selectedIndex = index;
			for (int i = 0; i < bullets.Count; i++)
				bullets[i].color = i == index ? selectedColor : unselectedColor;
		}
	}
}
