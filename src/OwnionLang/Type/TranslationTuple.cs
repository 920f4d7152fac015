using DialogTool.Type;

namespace OwnionLang.Type
{
	/// <summary>
	/// A translation file name and a key in it: the same pair as the dialogs' DialogTuple.
	/// </summary>
	[System.Serializable]
	public class TranslationTuple : DialogTuple
	{
	}
}
