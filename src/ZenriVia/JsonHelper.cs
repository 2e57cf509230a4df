/*
 * Thin wrappers over Newtonsoft.Json that turn objects into JSON text and back, including lists
 * and anonymous-typed results.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ZenriVia
{
    public class JsonHelper
    {
        public static string SerializeObject(object o)
        {
            string json = JsonConvert.SerializeObject(o);
            return json;
        }
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            // The as cast yields null instead of throwing when the JSON is null or deserializes to
            // another type.
            T t = o as T;
            return t;
        }
        public static List<T> DeserializeJsonToList<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
            List<T> list = o as List<T>;
            return list;
        }
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            // The sample object only fixes the target type; its values are not copied into the
            // result.
            T t = JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
            return t;
        }
    }
}
