/*
 * The state of a Quest; each quest starts as NOT_STARTED.
 */
namespace QuestTool.Enum
{
	public enum QuestState
	{
		NOT_STARTED,
		RUNNING,
		COMPLETED
	}
}
