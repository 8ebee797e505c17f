/*
 * Copies each key and value of a Hashtable into a new empty JsonDictionary; every key must be a
 * string.
 */
using System.Collections;
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Battle.Extensions
{
    public static class HashtableExtension
    {
        public static JsonDictionary ToJson(this Hashtable self)
        {
            var result = (JsonDictionary)Json.Deserialize(@"{}");
            foreach (string key in self.Keys)
            {
                result.AddObject(key, self[key]);
            }
            return result;
        }
    }
}
