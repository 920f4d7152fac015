/*
 * Holds one parsed dialog: its uid, translated file name, ordered lines, background layout and an
 * optional name and quest id. Besides the data, it keeps a playback cursor, currentLineIdx, which
 * callers advance themselves; currentLine turns that index into the line at that position, or null
 * when there is none.
 */
using System.Collections.Generic;
using DialogTool.Enum;

namespace DialogTool.Type
{
    public class Dialog
    {
        private uint _uid;
        private uint _questId;

        private string _translatedFile = string.Empty;

        private List<DialogLine> _lines = new List<DialogLine>();
        /// <summary>
        /// -1 means no line is selected yet; currentLine reports null for it.
        /// </summary>
        private int _currentLineIdx = -1;

        // --- EXTRAS
        private DialogBackgroundLayout _backgroundLayout = new DialogBackgroundLayout();

        /// <summary>
        /// Stays empty unless the parser found both the name and quest id keys.
        /// </summary>
        private string _name = string.Empty; 

        /// <summary>
        /// Only uid and file are required; the other fields keep their defaults until set through
        /// properties.
        /// </summary>
        public Dialog(uint uid, string translatedFile)
        {
            this._uid = uid;
            this._translatedFile = translatedFile;
        }

        public uint uid
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
            }
        }

        public string translatedFile
        {
            get
            {
                return _translatedFile;
            }
            set
            {
                _translatedFile = value;
            }
        }

        public DialogBackgroundLayout backgroundLayout
        {
            get
            {
                return _backgroundLayout;
            }
            set
            {
                _backgroundLayout = value;
            }
        }

        public List<DialogLine> lines
        {
            get
            {
                return _lines;
            }
            set
            {
                _lines = value;
            }
        }

        public int currentLineIdx
        {
            get
            {
                return _currentLineIdx;
            }
            set
            {
                _currentLineIdx = value;
            }
        }

        /// <summary>
        /// Bounds-checked read: with three lines, indexes 0 to 2 return a line, while -1 or 3
        /// return null rather than throwing.
        /// </summary>
        public DialogLine currentLine
        {
            get
            {
                return (_currentLineIdx >= 0 && _currentLineIdx < _lines.Count) ? _lines[_currentLineIdx] : null;
            }
        }

        /// <summary>
        /// Defaults to 0 when the data has no quest id.
        /// </summary>
        public uint questId
        {
            get
            {
                return _questId;
            }
            set
            {
                _questId = value;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        
    }
}
