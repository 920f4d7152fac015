namespace Prisaro.Model
{
	/// <summary>
	/// Item ids of the power-ups.
	/// </summary>
	public static class PowerUpModel
	{
		public static readonly uint BOOSTER_ID = 4;
		public static readonly uint STAMINER_ID = 5;
		public static readonly uint JUMPER_ID = 6;
		public static readonly uint SUPER_POWER_ID = 7;
	}
}
