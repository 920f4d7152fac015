using UIManager;

namespace Prisaro.View
{
	/// <summary>
	/// A popup of texts with a validate button and, for a confirmation, a cancel button: the
	/// informative popup and the leave-activity confirmation (27).
	/// </summary>
	public class TextPopupView : AbstractPopupView
	{
	}
}
