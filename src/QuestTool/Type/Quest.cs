using QuestTool.Enum;

namespace QuestTool.Type
{
	/// <summary>
	/// A quest of a scenario and the state it is in.
	/// </summary>
	public class Quest
	{
		public QuestState state = QuestState.NOT_STARTED;
	}
}
