using Signal;

namespace Prisaro.Type
{
	/// <summary>
	/// A horse of the player. Each stat is a level computed from the skill points earned in it, and
	/// the tier caps the levels.
	/// </summary>
	public class Horse
	{
		/// <summary>
		/// Skill points that make one level; a level's progress is the remainder over this.
		/// </summary>
		private static readonly int SKILL_POINTS_PER_LEVEL = 10;

		/// <summary>
		/// Levels a tier adds to the stat cap: tier 1 caps at 10, the last tier (4) at 40.
		/// </summary>
		private static readonly int MAX_STAT_PER_TIER = 10;
		private static readonly int MAX_TIER = 4;

		public uint id;
		public string name;
		public bool isInPaddock;
		public bool isSick;
		public bool isInTraining;
		public int sicknessShield;
		public int confidence;
		public int tier;

		public int jumpSkillPoint;
		public int speedSkillPoint;
		public int staminaSkillPoint;

		public int jump;
		public int speed;
		public int stamina;

		public float jumpCompletion;
		public float speedCompletion;
		public float staminaCompletion;

		public Signal<int> confidenceChanged = new Signal<int>();

		/// <summary>
		/// The skill points come in the order jump, speed, stamina. A stabled horse is not in the
		/// paddock, and a horse with a training id is in training.
		/// </summary>
		public Horse(uint id, string name, int[] skillpoints, bool stable, int stamp, uint trainingId, int traveledDistance, bool sick, int sicknessShield, int confidence, int confidenceTimeProgression, int tier, bool gender, uint divineFamilyId)
		{
			this.id = id;
			this.name = name;
			this.isInPaddock = !stable;
			this.isInTraining = trainingId != 0;
			this.isSick = sick;
			this.sicknessShield = sicknessShield;
			this.confidence = confidence;
			this.tier = tier;

			jumpSkillPoint = skillpoints[0];
			speedSkillPoint = skillpoints[1];
			staminaSkillPoint = skillpoints[2];

			jump = ComputeStat(jumpSkillPoint);
			speed = ComputeStat(speedSkillPoint);
			stamina = ComputeStat(staminaSkillPoint);

			jumpCompletion = ComputeCurrentCompletion(jump, jumpSkillPoint);
			speedCompletion = ComputeCurrentCompletion(speed, speedSkillPoint);
			staminaCompletion = ComputeCurrentCompletion(stamina, staminaSkillPoint);
		}

		public static int GetMaxTier()
		{
			return MAX_TIER;
		}

		public static int GetMaxStatFromTier(int tier)
		{
			return MAX_STAT_PER_TIER * tier;
		}

		/// <summary>
		/// The level reached with the given skill points.
		/// </summary>
		public static int ComputeStat(int skillPoint)
		{
			return skillPoint / SKILL_POINTS_PER_LEVEL;
		}

		/// <summary>
		/// The skill points the given level starts at.
		/// </summary>
		public static int GetSkillPointFromLevel(int level)
		{
			return level * SKILL_POINTS_PER_LEVEL;
		}

		/// <summary>
		/// Progress from the level's start to the next level, from 0 to 1.
		/// </summary>
		public static float ComputeCurrentCompletion(int stat, int skillPoint)
		{
			return (float)(skillPoint - GetSkillPointFromLevel(stat)) / (GetSkillPointFromLevel(stat + 1) - GetSkillPointFromLevel(stat));
		}

		public static int ComputeSkillPointToNextLevel(int stat, int skillPoint)
		{
			return GetSkillPointFromLevel(stat + 1) - skillPoint;
		}
	}
}
