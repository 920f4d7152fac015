/*
 * Pairs an expression type with the name of its thumbnail image. A DialogActor stores these keyed
 * by type, and a dialog line's expression type is the value used to find the matching entry. Both
 * values are set by the constructor and can be changed later through their setters.
 */
using DialogTool.Enum;

namespace DialogTool.Type
{
    public class FacialExpression
    {
        private FacialExpressionType _type = FacialExpressionType.NEUTRAL;

        private string _thumbnail = string.Empty;

        public FacialExpression(FacialExpressionType type, string thumbnail)
        {
            this._type = type;

            this._thumbnail = thumbnail;
        }

        public FacialExpressionType type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
            }
        }

    }
}
