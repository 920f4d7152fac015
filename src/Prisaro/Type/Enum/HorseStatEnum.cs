/*
 * The three horse stats, matching the jump, speed and stamina of Horse.
 */
namespace Prisaro.Type.Enum
{
	public enum HorseStatEnum
	{
		JUMP,
		SPEED,
		STAMINA
	}
}
