/*
 * Holds the JSON key names that both parsers look up when reading dialogs, their lines, actors and
 * actors' facial expressions. Keeping them here means the parsers and the data files must agree on
 * this one set of field names.
 */
using DialogTool.Enum;

namespace DialogTool
{
    public class DialogHelper
    {
        // Dialog identifiers
        public static readonly string DIALOGS_ROOT = "dialogs"; 
        /// <summary>
        /// The same "id" string is also used for lines and actors; this causes no clash because
        /// each key is looked up only on its own JSON object.
        /// </summary>
        public static readonly string DIALOG_ID = "id";
        public static readonly string DIALOG_LINES = "lines";
        public static readonly string DIALOG_NAME = "name";
        public static readonly string DIALOG_QUEST_ID = "questId";
        public static readonly string DIALOG_TRANSLATED_FILE = "file";
        /// <summary>
        /// The two layout keys are optional: the parser reads them only when present and otherwise
        /// keeps the layout defaults.
        /// </summary>
        public static readonly string DIALOG_BG_VERTICAL_LAYOUT = "VLayout";
        public static readonly string DIALOG_BG_HORIZONTAL_LAYOUT = "HLayout";

        // Dialog line identifiers
        public static readonly string LINE_ID = "id";
        public static readonly string LINE_ACTOR_ID = "actorId";
        public static readonly string LINE_ACTOR_EXPRESSION_TYPE = "expressionType";
        public static readonly string LINE_CONTENT_ID = "content";
        public static readonly string LINE_VARIABLE_STRINGS = "vars";
        /// <summary>
        /// A line counts as rich text when this key merely exists; its value is never read.
        /// </summary>
        public static readonly string LINE_RICHTEXT = "rich";

        // Dialog actors
        public static readonly string ACTORS_ROOT = "actors"; 
        public static readonly string ACTOR_ID = "id";
        public static readonly string ACTOR_NAME = "localizedNameId";

        public static readonly string ACTOR_EXPRESSIONS = "expressions"; 
        public static readonly string EXPRESSION_TYPE = "type";
        public static readonly string EXPRESSION_THUMBNAIL_NAME = "thumbnail";
    }
}
