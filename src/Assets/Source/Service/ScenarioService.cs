using Ownion.Service;
using QuestTool.Type;

namespace Assets.Source.Service
{
	/// <summary>
	/// Runs one kind of scenario: challenges, story quests or personality stamp quests. The main
	/// context registers one of each, found by these ids.
	/// </summary>
	public class ScenarioService : AbstractService
	{
		public const int CHALLENGE = 0;
		public const int STORY_QUEST = 1;
		public const int PS_QUEST = 2;

		/// <summary>
		/// The quest being played; null when none is.
		/// </summary>
		public Quest currentQuest;

		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
