/*
 * Packs four byte-sized integers into one unsigned 32-bit number written as decimal text, and
 * unpacks such a number, read from a parsed JSON field, into two, three or four ints. It also
 * builds a JSON array string from a list. The packer puts value1 in the top byte. The two- and
 * three-value readers take only the low bytes, so they match a packing whose leading values were
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonIO
{
    public static class TypeSerializer
    {
        #region Serializer
        public static string Serialize4PackInt(int value1, int value2, int value3, int value4)
        {
            // 最大8位整数可以放在一个<int 32>数据里，此处为 最大255
            uint val = 0;
            // Each value is masked to one byte after shifting, so values above 255 or negative
            // ones lose their high bits. For example, (1,2,3,4) gives 0x01020304, written as
            // "16909060".
            val += (uint)(value1 << 24 & 0xFF000000);
            val += (uint)(value2 << 16 & 0x00FF0000);
            val += (uint)(value3 << 8  & 0x0000FF00);
            val += (uint)(value4       & 0x000000FF);

            return val.ToString();
        }

        public static string SerializeList<T>(List<T> l)
        {
            string v = "[";
            for (int i = 0; i < l.Count; i++)
            {
                bool isString = l[i] is string;
                bool isBoolean = l[i] is bool;

                // Strings are wrapped in quotes with their contents escaped.
                if (isString) v += "\"" + JsonEncodedText.Encode((string)(object)l[i], JavaScriptEncoder.UnsafeRelaxedJsonEscaping) + "\"";
                // Booleans are lowered to true/false for JSON, null elements are written as null, and
                // other values with their invariant-culture ToString.
                else if (isBoolean) v += l[i].ToString().ToLower(); else v += l[i] == null ? "null" : Convert.ToString(l[i], CultureInfo.InvariantCulture);
                // A comma goes only between elements, so an empty list yields "[]".
                if (i != l.Count - 1)
                    v += ",";
            }
            v += "]";
            return v;
        }
        #endregion
    }

    public class TypeDeserializer
    {
        #region DeSerializer
        public static uint Deserialize4PackInt(Json.Parser.JSON json, 
            string field,
            ref int value1,
            ref int value2)
        {
            // The whole packed number is returned alongside the unpacked parts.
            uint val = json.ToUInt32(field);

            // Only the low two bytes are read; any higher bytes are ignored. They correspond to
            // value3 and value4 of Serialize4PackInt.
            uint value_1 = (val & 0x0000ff00) >> 8;
            uint value_2 = (val & 0x000000ff);

            value1 = (int)value_1;
            value2 = (int)value_2;

            return val;
        }

        public static uint Deserialize4PackInt(Json.Parser.JSON json,
            string field,
            ref int value1,
            ref int value2,
            ref int value3)
        {
            uint val = json.ToUInt32(field);

            // The top byte is skipped here.
            uint value_1 = (val & 0x00ff0000) >> 16;
            uint value_2 = (val & 0x0000ff00) >> 8;
            uint value_3 = (val & 0x000000ff);

            value1 = (int)value_1;
            value2 = (int)value_2;
            value3 = (int)value_3;

            return val;
        }

        public static uint Deserialize4PackInt(Json.Parser.JSON json,
            string field,
            ref int value1,
            ref int value2,
            ref int value3,
            ref int value4)
        {
            uint val = json.ToUInt32(field);

            // This reverses Serialize4PackInt, taking value1 from the top byte; 16909060 yields 1,
            // 2, 3, 4.
            uint value_1 = (val & 0xff000000) >> 24;
            uint value_2 = (val & 0x00ff0000) >> 16; 
            uint value_3 = (val & 0x0000ff00) >> 8;
            uint value_4 = (val & 0x000000ff);

            value1 = (int)value_1;
            value2 = (int)value_2;
            value3 = (int)value_3;
            value4 = (int)value_4;

            return val;
        }
        #endregion
    }
}
