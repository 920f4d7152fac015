using UnityEngine;
using UnityEngine.UI;
using Signal;

namespace UIManager
{
	/// <summary>
	/// A popup of the PopupManager: its validate and cancel buttons send the popup's id through
	/// validateSignal and cancelSignal; its texts are found by the name of their object.
	/// </summary>
	public abstract class AbstractPopupView : MonoBehaviour
	{
		public int id;
		public Button validateButton;
		public Button cancelButton;

		private Signal<int> _validateSignal = new Signal<int>();
		private Signal<int> _cancelSignal = new Signal<int>();

		public Signal<int> validateSignal { get { return _validateSignal; } }
		public Signal<int> cancelSignal { get { return _cancelSignal; } }

		protected virtual void Awake()
		{
			if (validateButton != null)
				validateButton.onClick.AddListener(() => _validateSignal.Execute(id));
			if (cancelButton != null)
				cancelButton.onClick.AddListener(() => _cancelSignal.Execute(id));
		}

		/// <summary>
		/// Sets the text of the popup's Text whose object is named key.
		/// </summary>
		public void UpdateText(string key, string text)
		{
			foreach (Text t in GetComponentsInChildren<Text>(true))
				if (t.name == key)
					t.text = text;
		}

		/// <summary>
		/// Called by the PopupManager when the popup is hidden.
		/// </summary>
		public virtual void Hide()
		{
			_validateSignal.Dispose();
			_cancelSignal.Dispose();
			gameObject.SetActive(false);
		}
	}
}
