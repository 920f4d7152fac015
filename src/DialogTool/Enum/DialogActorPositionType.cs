/*
 * Side an actor's portrait is placed on; lines default to LEFT.
 */
namespace DialogTool.Enum
{
    public enum DialogActorPositionType
    {
        LEFT,
        RIGHT
    }
}
