using System.Collections.Generic;
using UnityEngine;
using Signal;

namespace UIManager
{
	/// <summary>
	/// Shows the scene's popups one above the other: PushView shows a popup on top, PopView hides the
	/// top one and tells its id through popupHidden.
	/// </summary>
	public class PopupManager : MonoBehaviour
	{
		public static PopupManager instance { get; private set; }

		/// <summary>
		/// The popups of the scene, each found by its id.
		/// </summary>
		public List<AbstractPopupView> views = new List<AbstractPopupView>();

		private Signal<int> _popupHidden = new Signal<int>();
		private List<AbstractPopupView> _shown = new List<AbstractPopupView>();

		public Signal<int> popupHidden { get { return _popupHidden; } }

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		public AbstractPopupView GetView(int id)
		{
			for (int i = 0; i < views.Count; i++)
				if (views[i].id == id)
					return views[i];
			return null;
		}

		public AbstractPopupView PushView(int id)
		{
			AbstractPopupView view = GetView(id);
			_shown.Remove(view);
			_shown.Add(view);
			view.gameObject.SetActive(true);
			return view;
		}

		/// <summary>
		/// Hides the top popup; its listeners are dropped, so the next push binds a fresh set.
		/// </summary>
		public void PopView()
		{
			if (_shown.Count == 0)
				return;
			AbstractPopupView view = _shown[_shown.Count - 1];
			_shown.RemoveAt(_shown.Count - 1);
			view.Hide();
			_popupHidden.Execute(view.id);
		}
	}
}
