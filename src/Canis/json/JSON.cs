/*
 * Serializes and parses JSON with Newtonsoft. One shared resolver renames members that carry a
 * JsonFx JsonName attribute, both when writing and when reading. Deserialize first turns the parse
 * tree into plain values: objects become Dictionary<string, object>, arrays become arrays and
 * scalars become their values. If that result already is a T it is returned; otherwise Newtonsoft
 * maps the tree to T.
 */
using System;
using System.Linq;
using System.Reflection;
using JsonFx.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Canis.json
{
    public static class JSON
    {
        private class JsonNameResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                JsonNameAttribute name = member.GetCustomAttribute<JsonNameAttribute>();
                if (name != null)
                    property.PropertyName = name.Name;
                return property;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new JsonNameResolver() };

        public static string ToJSON(object value, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(value, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T Deserialize<T>(string text)
        {
            JToken token = JToken.Parse(text);
            object value = plain(token);
            return value is T ? (T)value : token.ToObject<T>(JsonSerializer.Create(settings));
        }

        private static object plain(JToken token)
        {
            if (token is JObject)
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => plain(p.Value));
            if (!(token is JArray))
                return ((JValue)token).Value;
            object[] items = token.Select(plain).ToArray();
            // An array is typed by its elements only when all of them share one non-null type:
            // ["a","b"] gives string[], while [], [1,"a"] or [null] give object[], so
            // Deserialize<string[]>("[]") falls back to Newtonsoft.
            Type type = items.Length > 0 && items.All(i => i != null && i.GetType() == items[0].GetType()) ? items[0].GetType() : typeof(object);
            Array typed = Array.CreateInstance(type, items.Length);
            Array.Copy(items, typed, items.Length);
            return typed;
        }
    }
}
