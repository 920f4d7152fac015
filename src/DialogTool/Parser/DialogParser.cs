/*
 * Turns a serialized JSON text into a list of dialogs. Parse reads the "dialogs" array and passes
 * each element to ParseDialog, which reads id, translated file, optional background layout, lines
 * (via ParseLine) and the optional name and quest id. ParseDialog and ParseLine each catch any
 * exception and return null, so one malformed dialog or line is replaced by a null entry instead
 * of aborting the whole parse.
 */
using System;
using System.Collections.Generic;
using Json.Parser;

namespace DialogTool.Parser
{
    public class DialogParser
    {
        public DialogParser()
        {
        }

        /// <summary>
        /// Result order matches the JSON array order; entries for dialogs that failed to parse are
        /// null.
        /// </summary>
        public List<Type.Dialog> Parse(string dataSerialized)
        {
            var jsonData = new JSON();
            jsonData.serialized = dataSerialized;

            var dialogs = new List<Type.Dialog>();

            var jsonDialogs = new List<JSON>(jsonData.ToArray<JSON>(DialogHelper.DIALOGS_ROOT));
            for(int i = 0; i < jsonDialogs.Count; ++i)
            {
                dialogs.Add(ParseDialog(jsonDialogs[i]));
            }

            return dialogs;
        }

        private static Type.Dialog ParseDialog(JSON dialogJSON)
        {
            try
            {
                // The checked cast makes a negative id throw OverflowException, e.g. -1, which the
                // catch below turns into a null dialog.
                var dialog = new Type.Dialog(checked((uint)dialogJSON.ToInt(DialogHelper.DIALOG_ID)), dialogJSON.ToString(DialogHelper.DIALOG_TRANSLATED_FILE));

                // Starts at BOTTOM and FULL_CENTERED; each axis is overwritten only when its key
                // exists.
                var backgroundLayout = new Type.DialogBackgroundLayout();
                
                if(dialogJSON.fields.ContainsKey(DialogHelper.DIALOG_BG_HORIZONTAL_LAYOUT)) backgroundLayout.horizontalLayout = (Enum.DialogBackgroundHorizontalLayoutType)dialogJSON.ToInt(DialogHelper.DIALOG_BG_HORIZONTAL_LAYOUT);
                if(dialogJSON.fields.ContainsKey(DialogHelper.DIALOG_BG_VERTICAL_LAYOUT)) backgroundLayout.verticalLayout = (Enum.DialogBackgroundVerticalLayoutType)dialogJSON.ToInt(DialogHelper.DIALOG_BG_VERTICAL_LAYOUT);
                dialog.backgroundLayout = backgroundLayout;
                
                // Lines are stored in JSON order, which is the order the dialog's line index walks
                // through.
                var jsonLines = new List<JSON>(dialogJSON.ToArray<JSON>(DialogHelper.DIALOG_LINES));
                var lines = new List<Type.DialogLine>();

                for (int i = 0; i < jsonLines.Count; ++i)
                {
                    // ParseLine returns null for a malformed line, and that null is kept in the
                    // list.
                    lines.Add(ParseLine(jsonLines[i]));
                }

                dialog.lines = lines;

                // --- EXTRAS
                if(dialogJSON.fields.ContainsKey(DialogHelper.DIALOG_NAME) && dialogJSON.fields.ContainsKey(DialogHelper.DIALOG_QUEST_ID))
                {
                    // Name and quest id are set only when both keys are present; with just one,
                    // the name stays empty and the quest id stays 0.
                    dialog.name = dialogJSON.ToString(DialogHelper.DIALOG_NAME);
                    // Checked like the dialog id, so a negative quest id discards the whole
                    // dialog.
                    dialog.questId = checked((uint)dialogJSON.ToInt(DialogHelper.DIALOG_QUEST_ID));
                }

                return dialog;
            }
            catch(Exception)
            { 
                    
                // Any failure in id, file, layout, lines or extras lands here and makes the whole
                // dialog null.
                return null;
            }
        }

        private static Type.DialogLine ParseLine(JSON lineJSON)
        {
            try
            {                
                // Ids are checked unsigned casts and the expression cast is unchecked; stringVars
                // is null when "vars" is absent, and rich text is true whenever a "rich" key
                // exists.
                return new Type.DialogLine(checked((uint)lineJSON.ToInt(DialogHelper.LINE_ID)), lineJSON.ToInt(DialogHelper.LINE_ACTOR_ID), (Enum.FacialExpressionType)lineJSON.ToInt(DialogHelper.LINE_ACTOR_EXPRESSION_TYPE), lineJSON.ToString(DialogHelper.LINE_CONTENT_ID), lineJSON.fields.ContainsKey(DialogHelper.LINE_VARIABLE_STRINGS) ? new List<string>(lineJSON.ToArray<string>(DialogHelper.LINE_VARIABLE_STRINGS)) : null, lineJSON.fields.ContainsKey(DialogHelper.LINE_RICHTEXT));
            }
            catch(Exception){
                return null;
            }
        }
    }
}
