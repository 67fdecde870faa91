/*
 * Thin static wrapper over the fastJSON library, so callers serialise and parse through one place
 * with fixed defaults.
 */
using System;

namespace RSO_GIS
{
    public static class FastJSON
    {
        public const string AnonymousToken = "AnonymousToken";

        /// <summary>
        /// Returns null for null input instead of calling the parser.
        /// </summary>
        public static object JsonParseInput(string inp)
        {
            object o = null;

            if (inp != null)
            {
                o = fastJSON.JSON.Parse(inp);
            }
            return o;
        }

        /// <summary>
        /// Default output uses no fastJSON type extensions, writes non-ASCII characters unescaped
        /// and omits null members.
        /// </summary>
        public static string ToJSON(object obj)
        {            
            fastJSON.JSONParameters prm = new fastJSON.JSONParameters();
            prm.UseExtensions = false;
            prm.UseEscapedUnicode = false;
            prm.SerializeNullValues = false;
            return ToJSON(obj, prm);
        }

        public static string ToJSON(object obj, fastJSON.JSONParameters parameters)
        {            
            return fastJSON.JSON.ToJSON(obj, parameters);
        }

        public static T ToObject<T>(string str)
        {
            return fastJSON.JSON.ToObject<T>(str);
        }
    }

    public class RetValJSON
    {
        public bool HasError;
        public string Message;
    }
}
