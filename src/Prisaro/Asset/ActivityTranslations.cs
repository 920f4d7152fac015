using UnityEngine;
using OwnionLang.Type;

namespace Prisaro.Asset
{
	/// <summary>
	/// The names of the activities, put in place of ACTIVITY_VAR in the texts that name one.
	/// </summary>
	public class ActivityTranslations : ScriptableObject
	{
		public static readonly string ACTIVITY_VAR = "{ACTIVITY}";

		public TranslationTuple CHALLENGE_TUPLE;
		public TranslationTuple BRAVERY_SEAL_TUPLE;
		public TranslationTuple QUEST_TUPLE;
		public TranslationTuple COMPETITION_TUPLE;
	}
}
