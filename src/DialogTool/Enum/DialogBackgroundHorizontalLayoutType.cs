/*
 * Horizontal background placement; the parser casts JSON integers to it, so FULL_CENTERED is 0.
 */
namespace DialogTool.Enum
{
    public enum DialogBackgroundHorizontalLayoutType
    {
        FULL_CENTERED,
        HALF_LEFT,
        HALF_RIGHT,
        HALF_CENTERED
    }
}
