/*
 * Turns a JSON object holding a "horses" array into a list of Horse values. Parse reads that array
 * and hands each element to ParseHorse, keeping the array order. ParseHorse reads each field by a
 * fixed key, treats the training and divine family ids as optional, and returns null if any step
 * throws.
 */
using System;
using System.Collections.Generic;
using Json.Parser;
using Prisaro.Type;

namespace Prisaro.Parser
{
    public class HorseParser
    {
        public static readonly string CURRENT_HORSE = "active_horse_id";

        /// <summary>
        /// Key of the array that Parse reads; the remaining keys are looked up on each element of
        /// that array.
        /// </summary>
        private static readonly string HORSE_ROOT = "horses";
        private static readonly string HORSE_ID = "id";
        private static readonly string HORSE_NAME = "name";
        private static readonly string HORSE_STABLE = "stable";
        private static readonly string HORSE_STAMP = "horse_stamp";
        private static readonly string HORSE_SKILLPOINTS = "skillpoints";
        private static readonly string HORSE_TRAINING_ID = "training_id";
        private static readonly string HORSE_TRAVELED_DISTANCE = "traveled_distance";
        private static readonly string HORSE_SICK = "sick";
        private static readonly string HORSE_SICKNESS_SHIELD = "sickness_shield";
        private static readonly string HORSE_CONFIDENCE = "confidence";
        private static readonly string HORSE_CONFIDENCE_TIME_PROGRESSION = "confidence_time_progression";
        private static readonly string HORSE_TIER = "tier_id";
        private static readonly string HORSE_DIVINE_FAMILY_ID = "divine_family_id";
        private static readonly string HORSE_GENDER = "gender";

        public static List<Horse> Parse(JSON horsesJSON)
        {
            List<Horse> horses = new List<Horse>();

            //Retrieve an array and iterate through it.
            List<JSON> horsesData = new List<JSON>(horsesJSON.ToArray<JSON>(HORSE_ROOT));
            // Each element is parsed on its own, so an element that fails leaves a null in its
            // slot rather than stopping the loop.
            for (int i = 0; i < horsesData.Count; i++)
            {
                horses.Add(ParseHorse(horsesData[i]));
            }

            return horses;
        }

        public static Horse ParseHorse(JSON horseJSON)
        {
            try
            {
                // These two keys may be absent, and a missing one yields 0; every other field is
                // read without such a check.
                uint training_id = (horseJSON.fields.ContainsKey(HORSE_TRAINING_ID) ? horseJSON.ToUInt32(HORSE_TRAINING_ID) : 0);
                uint divine_family_id = (horseJSON.fields.ContainsKey(HORSE_DIVINE_FAMILY_ID) ? horseJSON.ToUInt32(HORSE_DIVINE_FAMILY_ID) : 0);

                // Arguments are positional, so their order must follow the Horse constructor.
                // Gender maps 0 to false and any other number, such as 1 or 2, to true.
                return new Horse(
                    horseJSON.ToUInt32(HORSE_ID),
                    horseJSON.ToString(HORSE_NAME),
                    horseJSON.ToArray<int>(HORSE_SKILLPOINTS),
                    StringBooleanParser.ParseField(horseJSON, HORSE_STABLE),
                    horseJSON.ToInt(HORSE_STAMP),
                    training_id,
                    horseJSON.ToInt(HORSE_TRAVELED_DISTANCE),
                    StringBooleanParser.ParseField(horseJSON, HORSE_SICK),
                    horseJSON.ToInt(HORSE_SICKNESS_SHIELD),
                    horseJSON.ToInt(HORSE_CONFIDENCE),
                    horseJSON.ToInt(HORSE_CONFIDENCE_TIME_PROGRESSION),
                    horseJSON.ToInt(HORSE_TIER),
                    (horseJSON.ToInt(HORSE_GENDER) == 0 ? false : true),
                    divine_family_id
                );
            }
            catch (Exception)
            {

            }


            // Reached only when reading a field or building the Horse threw; the exception itself
            // is discarded.
            return null;
        }
    }
}
