/*
 * The screens the application can be in, one at a time.
 */
namespace Prisaro.Type
{
	public enum ApplicationState
	{
		IN_GAME,
		STORE,
		PADDOCK,
		TRAINING_CHOICE,
		TRAINING_LEVEL_CHOICE
	}
}
