/*
 * Turns a serialized JSON text into a list of dialog actors. Parse reads the "actors" array and
 * hands each element to ParseDialogActor, which in turn reads that actor's "expressions" array
 * through ParseFacialExpression. Only the expression step catches errors; a failure while reading
 * an actor itself propagates out of Parse.
 */
using System;
using System.Collections.Generic;
using Json.Parser;

namespace DialogTool.Parser
{
    public class DialogActorParser
    {
        public DialogActorParser()
        {

        }

        public List<Type.DialogActor> Parse(string dataSerialized)
        {
            var jsonData = new JSON();
            jsonData.serialized = dataSerialized;

            var actors = new List<Type.DialogActor>();

            // The JSON holder parses lazily from the text assigned to serialized, so that
            // assignment must come before any lookup.
            var jsonActors = new List<JSON>(jsonData.ToArray<JSON>(DialogHelper.ACTORS_ROOT));
            for(int i = 0; i < jsonActors.Count; ++i)
            {
                actors.Add(ParseDialogActor(jsonActors[i]));
            }

            return actors;
        }

        /// <summary>
        /// Builds one actor from its id, localized name key and parsed expressions, keeping the
        /// expressions in array order.
        /// </summary>
        public static Type.DialogActor ParseDialogActor(JSON actorJSON)
        {
            var expressions = new List<Type.FacialExpression>();

            var jsonExpressions = new List<JSON>(actorJSON.ToArray<JSON>(DialogHelper.ACTOR_EXPRESSIONS));
            for(int i = 0; i < jsonExpressions.Count; ++i)
            {
                expressions.Add(ParseFacialExpression(jsonExpressions[i]));
            }

            // The DialogActor constructor keys expressions by type, so two entries with the same
            // type make it throw here.
            return new Type.DialogActor(actorJSON.ToInt(DialogHelper.ACTOR_ID), actorJSON.ToString(DialogHelper.ACTOR_NAME), expressions);
        }

        public static Type.FacialExpression ParseFacialExpression(JSON facialExpressionJSON)
        {
            try
            {
                // The enum cast is unchecked, so any integer is accepted: 1 becomes HAPPY, and 7
                // becomes an unnamed value rather than an error.
                return new Type.FacialExpression((Enum.FacialExpressionType)facialExpressionJSON.ToInt(DialogHelper.EXPRESSION_TYPE),                    
                    facialExpressionJSON.ToString(DialogHelper.EXPRESSION_THUMBNAIL_NAME));
            }
            catch(Exception)
            {
                // Any failure while reading the type or thumbnail yields null instead of an
                // exception.
                return null;
            }
        }
    }
}
