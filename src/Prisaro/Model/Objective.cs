namespace Prisaro.Model
{
	public enum ObjectiveType
	{
		CHALLENGE,
		STORY_QUEST,
		PERSONNALITY_STAMPS
	}

	/// <summary>
	/// What the player is heading for: an activity of the given type.
	/// </summary>
	public class Objective
	{
		public ObjectiveType type;
		public object relatedActivity;
	}
}
