/*
 * Serializes a tree of named values to JSON text. The constructor hands the new object to a
 * delegate, which fills it through the indexer. ToString then walks the tree recursively:
 * WriteValue asks GetPropertyType how to treat each value, writes nested objects and enumerables
 * element by element, and uses WriteString for names and text. Properties keep the position of
 * their first assignment, because later assignments to the same name replace the value in place.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace Common
{
    /// <summary>
    /// Json对象，属性按首次赋值的顺序输出
    /// </summary>
    public class JsonObject
    {
        /// <summary>
        /// Keys come only from the string indexer, which the cast to string in WriteValue relies
        /// on.
        /// </summary>
        private OrderedDictionary properties = new OrderedDictionary();

        /// <summary>
        /// 创建Json对象，并通过委托为其属性赋值
        /// </summary>
        /// <param name="setProperties">属性赋值方法</param>
        public JsonObject(SetProperties setProperties)
        {
            setProperties(this);
        }

        /// <summary>
        /// 属性值
        /// </summary>
        /// <param name="name">属性名</param>
        /// <returns>属性值</returns>
        public object this[string name]
        {
            // A name that was never assigned reads back as null, because OrderedDictionary returns
            // null for a missing key.
            get { return properties[name]; }
            set { properties[name] = value; }
        }

        /// <summary>
        /// 输出Json文本
        /// </summary>
        /// <returns>Json文本</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(sb, this);
            return sb.ToString();
        }

        /// <summary>
        /// 取得值对应的Json节点类型
        /// </summary>
        private static JsonPropertyType GetPropertyType(object value)
        {
            if (value == null || value is DBNull) return JsonPropertyType.Null;
            // Checking for string before IEnumerable keeps text from being written as an array of
            // characters.
            if (value is string) return JsonPropertyType.String;
            if (value is bool) return JsonPropertyType.Bool;
            if (value is JsonObject) return JsonPropertyType.Object;
            if (value is IEnumerable) return JsonPropertyType.Array;
            // Some values fall through to strings written with ToString: types outside the SByte
            // to Decimal range, such as char, DateTime and anything that is not IConvertible, and
            // also enums, even though their type code is integral.
            TypeCode code = Convert.GetTypeCode(value);
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal && !(value is Enum)) return JsonPropertyType.Number;
            return JsonPropertyType.String;
        }

        /// <summary>
        /// 按节点类型输出值
        /// </summary>
        private static void WriteValue(StringBuilder sb, object value)
        {
            string separator = "";
            switch (GetPropertyType(value))
            {
                case JsonPropertyType.Null:
                    sb.Append("null");
                    break;
                case JsonPropertyType.Bool:
                    sb.Append((bool)value ? "true" : "false");
                    break;
                case JsonPropertyType.Number:
                    // The invariant culture keeps the decimal point, so 1.5 is written as 1.5
                    // under any thread culture.
                    sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case JsonPropertyType.Object:
                    sb.Append("{");
                    foreach (DictionaryEntry entry in ((JsonObject)value).properties)
                    {
                        sb.Append(separator);
                        WriteString(sb, (string)entry.Key);
                        sb.Append(":");
                        WriteValue(sb, entry.Value);
                        // The separator is set only after the first entry, so no leading comma is
                        // written.
                        separator = ",";
                    }
                    sb.Append("}");
                    break;
                case JsonPropertyType.Array:
                    sb.Append("[");
                    foreach (object item in (IEnumerable)value)
                    {
                        sb.Append(separator);
                        WriteValue(sb, item);
                        separator = ",";
                    }
                    sb.Append("]");
                    break;
                default:
                    WriteString(sb, value.ToString());
                    break;
            }
        }

        /// <summary>
        /// 输出带引号的字符串，转义引号、反斜杠和控制字符
        /// </summary>
        private static void WriteString(StringBuilder sb, string str)
        {
            sb.Append("\"");
            foreach (char c in str)
            {
                if (c == '"' || c == '\\')
                    sb.Append("\\" + c);
                else if (c < ' ')
                    sb.Append("\\u" + ((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            sb.Append("\"");
        }
    }
}
