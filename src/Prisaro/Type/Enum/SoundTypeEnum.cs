/*
 * The two kinds of sound, matching MusicService's two volumes.
 */
namespace Prisaro.Type.Enum
{
	public enum SoundTypeEnum
	{
		SFX,
		MUSIC
	}
}
