/*
 * Describes serializable blackboard entries. Each entry has a key and a typeId that indexes a
 * shared static type list, plus one value field per built-in type and an int list for custom
 * types. Field names match the type's Name plus "Value", which AbstractAgentController relies on
 * when reading them by reflection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module
{
    [Serializable]
    public class BlackboardRawDataCollection
    {
        public List<BlackboardRawData>  rawList         = new List<BlackboardRawData>();
    }

    [Serializable]
    public class BlackboardRawData
    {
        /// <summary>
        /// This is the id of the last built-in type (Texture); ids above it read customData instead
        /// of a named field.
        /// </summary>
        public static readonly int          basicType   = 9;
        private static List<System.Type>    _types      = null;

        /// <summary>
        /// The list is built lazily on first access through Restore.
        /// </summary>
        public static List<System.Type>     types
        {
            get
            {
                if (_types == null)
                    Restore();
                return _types;
            }
        }

        public string           key             = string.Empty;
        public int              typeId          = 0;
        public float            SingleValue     = 0f;
        public double           DoubleValue     = 0d;
        public string           StringValue     = string.Empty;
        public bool             BooleanValue    = false;
        public int              Int32Value      = 0;
        public Vector3          Vector3Value    = new Vector3();
        public Vector2          Vector2Value    = new Vector2();
        public Color            ColorValue      = new Color();
        public Stimulus         StimulusValue   = new Stimulus();
        public List<int>        customData      = new List<int>();
        public Texture          TextureValue    = null;

        /// <summary>
        /// Insertion order defines the ids, from bool at 0 to Texture at 9, so reordering changes
        /// what stored typeIds mean. Calling Restore again drops any added types.
        /// </summary>
        public static void Restore()
        {
            _types              = new List<System.Type>();
            _types.Add(typeof(bool));
            _types.Add(typeof(int));
            _types.Add(typeof(float));
            _types.Add(typeof(double));
            _types.Add(typeof(string));
            _types.Add(typeof(Vector2));
            _types.Add(typeof(Vector3));
            _types.Add(typeof(Color));
            _types.Add(typeof(Stimulus));
            _types.Add(typeof(Texture));
        }

        /// <summary>
        /// Going through types forces the lazy build before _types is used. Duplicates are ignored,
        /// and a new type gets the id equal to the previous count.
        /// </summary>
        public static void AddType(System.Type newType)
        {
            if (types.IndexOf(newType) == -1)
                _types.Add(newType);
        }

        /// <summary>
        /// Removing a type shifts every later id down by one.
        /// </summary>
        public static void RemoveType(System.Type newType)
        {
            if (types.IndexOf(newType) != -1)
                _types.Remove(newType);
        }
    }
}
