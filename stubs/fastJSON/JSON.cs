// Стенд библиотеки fastJSON: только вызываемые программой члены, работу выполняет Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public class JSONParameters
    {
        /// <summary>Служебные поля $type и т.п. (стенд их не пишет)</summary>
        public bool UseExtensions = true;
        public bool UseEscapedUnicode = true;
        public bool SerializeNullValues = true;
    }

    public static class JSON
    {
        /// <summary>Объект JSON - Dictionary&lt;string, object&gt;, массив - List&lt;object&gt;, иначе значение</summary>
        public static object Parse(string json)
        {
            return ToPlain(JToken.Parse(json));
        }

        static object ToPlain(JToken t)
        {
            if (t is JObject)
            {
                var d = new Dictionary<string, object>();
                foreach (var p in (JObject)t)
                    d[p.Key] = ToPlain(p.Value);
                return d;
            }
            if (t is JArray)
            {
                var l = new List<object>();
                foreach (var i in t)
                    l.Add(ToPlain(i));
                return l;
            }
            // JToken.Parse turns ISO-like date strings into DateTime values, so this stub returns
            // DateTime there, whereas fastJSON's Parse leaves such strings as strings.
            return ((JValue)t).Value;
        }

        public static string ToJSON(object obj, JSONParameters param)
        {
            var s = new JsonSerializerSettings();
            s.NullValueHandling = param.SerializeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore;
            s.StringEscapeHandling = param.UseEscapedUnicode ? StringEscapeHandling.EscapeNonAscii : StringEscapeHandling.Default;
            if (param.UseExtensions)
                s.TypeNameHandling = TypeNameHandling.Objects;
            return JsonConvert.SerializeObject(obj, s);
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
