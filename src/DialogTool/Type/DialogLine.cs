/*
 * Holds one line of a dialog: its id, the speaking actor's id and expression, a localization key
 * for the text, optional strings to insert into it and a rich-text flag. The string variables and
 * rich-text flag are fixed at construction, while the other fields can be changed later through
 * setters.
 */
using System.Collections.Generic;
using DialogTool.Enum;

namespace DialogTool.Type
{
    public class DialogLine
    {
        /// <summary>
        /// A limit on text length that this class itself never checks.
        /// </summary>
        public static readonly int DIALOGLINE_CONTENT_MAX_CHARS = 170; 

        private uint _id = 0;

        private int _actorId = -1;
        /// <summary>
        /// The constructor doesn't take this, so every line starts on the LEFT until something sets
        /// it.
        /// </summary>
        private DialogActorPositionType _actorPositionType = DialogActorPositionType.LEFT;
        private FacialExpressionType _facialExpression = FacialExpressionType.NEUTRAL;

        private string _localizedTextId = string.Empty;

        /// <summary>
        /// Null, not empty, when the data had no "vars" key, so readers must check for null.
        /// </summary>
        private List<string> _stringVars = null;

        /// <summary>
        /// Set from the mere presence of the "rich" key by the parser.
        /// </summary>
        private bool _isRichText = false;

        public DialogLine(uint id, int actorId, FacialExpressionType expression, string localizedTextId, List<string> stringVars,  bool isRichText)
        {
            this._id = id;
            this._actorId = actorId;
            this._facialExpression = expression;
            this._localizedTextId = localizedTextId;
            this._stringVars = stringVars;
            this._isRichText = isRichText;
        }

        public uint id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int actorId
        {
            get
            {
                return _actorId;
            }
            set
            {
                _actorId = value;
            }
        }

        public DialogActorPositionType actorPositionType
        {
            get
            {
                return _actorPositionType;
            }
            set
            {
                _actorPositionType = value;
            }
        }

        public FacialExpressionType facialExpression
        {
            get
            {
                return _facialExpression;
            }
            set
            {
                _facialExpression = value;
            }
        }

        public string localizedTextId
        {
            get
            {
                return _localizedTextId;
            }
            set
            {
                _localizedTextId = value;
            }
        }

        /// <summary>
        /// Read-only: the list reference can't be replaced after construction.
        /// </summary>
        public List<string> stringVars
        {
            get
            {
                return _stringVars;
            }
        }

        public bool isRichText
        {
            get
            {
                return _isRichText;
            }
        }

    }
}
