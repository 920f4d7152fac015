namespace Prisaro.Service
{
	public partial class ChangeHorseNameService
	{
		/// <summary>
		/// Ride and Customize are enabled once the name holds more than blanks.
		/// </summary>
		private void NameInputFieldOnValueChanged(string text)
		{
			ManagePopupButtons(text.Trim() != string.Empty);
		}
	}
}
