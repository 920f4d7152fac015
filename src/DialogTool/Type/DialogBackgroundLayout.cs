using DialogTool.Enum;

namespace DialogTool.Type
{
    /// <summary>
    /// Background placement for a dialog, defaulting to bottom and full-centered; the parser
    /// overwrites each axis only when its key is present.
    /// </summary>
    public class DialogBackgroundLayout
    {
        public DialogBackgroundVerticalLayoutType verticalLayout = DialogBackgroundVerticalLayoutType.BOTTOM;
        public DialogBackgroundHorizontalLayoutType horizontalLayout = DialogBackgroundHorizontalLayoutType.FULL_CENTERED;
    }
}
