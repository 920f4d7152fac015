/*
 * Expression kinds, cast from JSON integers: SAD 0, HAPPY 1, NEUTRAL 2.
 */
namespace DialogTool.Enum
{
    public enum FacialExpressionType
    {
        SAD,
        HAPPY,
        NEUTRAL
    }
}
