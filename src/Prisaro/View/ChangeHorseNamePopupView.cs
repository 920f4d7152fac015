/*
 * Turns clicks on Ride and Customize, and edits of the name field, into three signals. Hide clears
 * these along with the base validate and cancel listeners, while the button hooks from Awake stay,
 * so each showing of the popup needs its listeners bound again.
 */
using UnityEngine.UI;
using Signal;
using UIManager;

namespace Prisaro.View
{
	/// <summary>
	/// Names a new horse: a name field, then Ride or Customize.
	/// </summary>
	public class ChangeHorseNamePopupView : AbstractPopupView
	{
		public InputField nameInputField;
		public Button rideButton;
		public Button customizeButton;

		private Signal<bool> _rideSignal = new Signal<bool>();
		private Signal<bool> _customizeSignal = new Signal<bool>();
		private Signal<string> _nameInputChangedSignal = new Signal<string>();

		public Signal<bool> rideSignal { get { return _rideSignal; } }
		public Signal<bool> customizeSignal { get { return _customizeSignal; } }
		public Signal<string> nameInputChangedSignal { get { return _nameInputChangedSignal; } }

		protected override void Awake()
		{
			base.Awake();
			rideButton.onClick.AddListener(() => _rideSignal.Execute(true));
			customizeButton.onClick.AddListener(() => _customizeSignal.Execute(true));
			// Fires on every edit, not only when typing ends.
			nameInputField.onValueChanged.AddListener(text => _nameInputChangedSignal.Execute(text));
		}

		public override void Hide()
		{
			_rideSignal.Dispose();
			_customizeSignal.Dispose();
			_nameInputChangedSignal.Dispose();
			base.Hide();
		}
	}
}
