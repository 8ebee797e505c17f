/*
 * List helpers. Pop and Shift remove and return the last or first item, and Unshift inserts at the
 * front. The Splice overloads return copied ranges and leave the source list unchanged. The ToJson
 * overloads build a JsonCollection from a list.
 */
using System.Collections.Generic;
using System.Linq;
using Or.Serialization;

namespace Brirezo.Talk.Extensions
{
    public static class ListExtension
    {
        public static T Pop<T>(this List<T> self)
        {
            // On an empty list this reads index -1 and throws ArgumentOutOfRangeException.
            var value = self[self.Count - 1];
            self.RemoveAt(self.Count - 1);
            return value;
        }

        public static T Shift<T>(this List<T> self)
        {
            var value = self[0];
            // RemoveAt(0) shifts every remaining item down, so the cost grows with list length. An
            // empty list throws on the read above.
            self.RemoveAt(0);
            return value;
        }

        public static void Unshift<T>(this List<T> self, T item)
        {
            self.Insert(0, item);
        }

        public static List<T> Splice<T>(this List<T> self, int startIndex)
        {
            // startIndex counts from 1. For example, startIndex 3 on [a,b,c,d] skips two items and
            // returns [c,d]. Values of 1 or less return a full copy.
            return self.Skip(startIndex - 1).ToList();
        }

        public static List<T> Splice<T>(this List<T> self, int startIndex, int deleteCount)
        {
            // Uses the same 1-based start, then takes at most deleteCount items. For example,
            // start 2 and count 2 on [a,b,c,d] gives [b,c].
            return self.Skip(startIndex - 1).Take(deleteCount).ToList();
        }

        /// <summary>
        /// The value is inserted into the copied items, not the source list, at startIndex - 1 or at most at their end.
        /// </summary>
        public static List<T> Splice<T>(this List<T> self, int startIndex, int deleteCount, T value)
        {
            var items = self.Skip(startIndex - 1).Take(deleteCount).ToList();

            if (value != null)
            {
                // For example, start 2 and count 2 on [a,b,c,d] copies [b,c] and inserts x at
                // index 1, giving [b,x,c]. A startIndex below 1 makes the index negative, and
                // Insert throws.
                items.Insert(System.Math.Min(startIndex - 1, items.Count), value);
            }

            return items;
        }

        public static JsonCollection ToJson(this List<object> self)
        {
            // Starts from a parsed empty array and adds each item as is.
            var json = (JsonCollection)Json.Deserialize("[]");
            self.ForEach(item =>
            {
                json.AddObject(item);
            });

            return json;
        }

        public static JsonCollection ToJson(this List<JsonObject> self)
        {
            var json = (JsonCollection)Json.Deserialize("[]");
            self.ForEach(item =>
            {
                json.AddObject(item);
            });

            return json;
        }
    }
}
