namespace QuestTool.Type
{
	/// <summary>
	/// A quest of the story; a mandatory one cannot be cancelled.
	/// </summary>
	public class StoryQuest : Quest
	{
		public bool mandatoryQuest;
	}
}
