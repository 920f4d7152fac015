/*
 * Vertical background placement, cast from JSON integers, so BOTTOM is 0.
 */
namespace DialogTool.Enum
{
    public enum DialogBackgroundVerticalLayoutType
    {
        BOTTOM,
        MIDDLE,
        TOP
    }
}
