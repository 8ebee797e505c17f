/*
 * Converts a Hashtable into a JsonDictionary by parsing an empty object and adding every entry
 * under its key.
 */
using System.Collections;
using Or.Serialization;

namespace Brirezo.Talk.Extensions
{
    public static class HashtableExtension
    {
        public static JsonDictionary ToJson(this Hashtable self)
        {
            var json = (JsonDictionary)Json.Deserialize("{}");
            // Every key must be a string; the foreach cast throws on any other key type.
            foreach (string key in self.Keys)
            {
                json.AddObject(key, self[key]);
            }

            return json;
        }
    }
}
