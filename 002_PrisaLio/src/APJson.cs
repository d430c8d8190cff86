/*
 * JSON for the pages, the settings file and the platform, on Newtonsoft.Json. Encode writes a DataTable
 * as an array of row objects; Decode gives Hashtable / ArrayList trees; JsonToModel gives null on text
 * that does not parse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;

namespace PrisaLio
{
    public class APJson
    {
        public static string Encode(object o)
        {
            return JsonConvert.SerializeObject(o, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" });
        }

        public static object Decode(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return ToTree(JToken.Parse(json));
        }

        private static object ToTree(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable ht = new Hashtable();
                    foreach (JProperty p in ((JObject)token).Properties()) ht[p.Name] = ToTree(p.Value);
                    return ht;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken t in (JArray)token) list.Add(ToTree(t));
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }

        public static T JsonToModel<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string ConvertJsonString(string json)
        {
            return JToken.Parse(json).ToString(Formatting.Indented);
        }
    }
}
