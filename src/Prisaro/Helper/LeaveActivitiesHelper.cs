using OwnionLang.Type;
using Prisaro.Asset;

namespace Prisaro.Helper
{
	public static class LeaveActivitiesHelper
	{
		/// <summary>
		/// The name of the activity to leave, from what the navigation stack holds: a challenge wins
		/// over a bravery seal, which wins over a quest; an empty stack gives the competition.
		/// </summary>
		public static TranslationTuple FindLastActivityOnStack(ActivityTranslations activityTranslations, bool containsChallenge, bool containsStoryQuest, bool containsPersonnalityStamp)
		{
			if (containsChallenge)
				return activityTranslations.CHALLENGE_TUPLE;
			if (containsPersonnalityStamp)
				return activityTranslations.BRAVERY_SEAL_TUPLE;
			if (containsStoryQuest)
				return activityTranslations.QUEST_TUPLE;
			return activityTranslations.COMPETITION_TUPLE;
		}
	}
}
