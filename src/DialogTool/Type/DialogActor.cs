/*
 * Describes a dialog speaker: a numeric id, a localization key for its name and a set of facial
 * expressions looked up by type. The constructor turns the given expression list into a dictionary
 * keyed by each expression's type, and GetFacialExpressionByType reads from it, returning null
 * when a type is missing.
 */
using System.Collections.Generic;
using DialogTool.Enum;

namespace DialogTool.Type
{
    public class DialogActor
    {
        public static readonly string NO_ACTOR = "<NO ACTOR>"; 
        public static readonly string ACTOR_TRANSLATION_FILE = "NPCNames"; 
        public static readonly string ACTOR_DIRECTORY = "Maps/Actors/"; 

        /// <summary>
        /// Always overwritten by the constructor; -1 is only the field initializer.
        /// </summary>
        private int _id = -1;

        private string _localizedNameId = string.Empty;

        /// <summary>
        /// One entry per expression type; a type can't appear twice.
        /// </summary>
        private Dictionary<FacialExpressionType, FacialExpression> _facialExpressions = new Dictionary<FacialExpressionType, FacialExpression>();

        public DialogActor(int id, string localizedNameId, List<FacialExpression> expressions)
        {
            this._id = id;

            this._localizedNameId = localizedNameId;

            // A null list leaves the actor with no expressions rather than failing.
            if(expressions != null)
            {
                for(int i = 0; i < expressions.Count; ++i)
                {
                    // Dictionary.Add throws ArgumentException on a repeated type, so duplicate
                    // expressions make construction fail.
                    this._facialExpressions.Add(expressions[i].type, expressions[i]);
                }
            }
            
        }

        public FacialExpression GetFacialExpressionByType(FacialExpressionType type)
        {
            // Also guards against a null dictionary, since the facialExpressions setter can assign
            // one.
            return (_facialExpressions == null || !_facialExpressions.ContainsKey(type)) ? null : _facialExpressions[type];
        }

        public int id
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

        public string localizedNameId
        {
            get
            {
                return _localizedNameId;
            }
            set
            {
                _localizedNameId = value;
            }
        }

        public Dictionary<FacialExpressionType, FacialExpression> facialExpressions
        {
            get
            {
                return _facialExpressions;
            }
            set
            {
                _facialExpressions = value;
            }
        }

    }
}
