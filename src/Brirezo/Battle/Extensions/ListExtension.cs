/*
 * JavaScript-style array helpers for List<T>. Pop, Shift and Unshift change the list in place.
 * Splice returns a new list and leaves the source unchanged. ToJson copies items into a
 * JsonCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Or.Serialization;
using UniLinq;


namespace Brirezo.Battle.Extensions
{
    public static class ListExtension
    {
        #region Stack
        /// <summary>
        /// An empty list makes the index -1, and the call throws ArgumentOutOfRangeException.
        /// </summary>
        public static T Pop<T>(this List<T> self)
        {
            T result = self[self.Count - 1];
            self.RemoveAt(self.Count - 1);

            return result;
        }
        #endregion

        #region Queue
        /// <summary>
        /// RemoveAt(0) moves every remaining element down by one. An empty list throws.
        /// </summary>
        public static T Shift<T>(this List<T> self)
        {
            T result = self[0];
            self.RemoveAt(0);

            return result;
        }
        public static void Unshift<T>(this List<T> self, T item)
        {
            self.Insert(0, item);
        }
        #endregion

        #region Array
        public static List<T> Splice<T>(this List<T> self, int startIndex)
        {
            // startIndex is 1-based: [a,b,c].Splice(2) gives [b,c]. A startIndex of 1 or less
            // returns the whole list.
            return self.Skip(startIndex - 1).ToList();
        }
        public static List<T> Splice<T>(this List<T> self, int startIndex, int deleteCount)
        {
            return self.Skip(startIndex - 1).Take(deleteCount).ToList();
        }
        public static List<T> Splice<T>(this List<T> self, int startIndex, int deleteCount, T value)
        {
            // For example, [a,b,c,d].Splice(2,2,x) takes [b,c] and inserts x at Min(1,2) = 1,
            // giving [b,x,c].
            List<T> result = self.Skip(startIndex - 1).Take(deleteCount).ToList();
            if (value != null)
            {
                result.Insert(Math.Min(startIndex - 1, result.Count), value);
            }

            return result;
        }
        #endregion
        #region List to JSON
        public static JsonCollection ToJson(this List<object> self)
        {
            // An empty collection is made by parsing "[]", and items are then added in list order.
            JsonCollection json = (JsonCollection) Json.Deserialize("[]");
            self.ForEach(item => 
            {
                json.AddObject(item);
            });

            return json;
        }
        public static JsonCollection ToJson(this List<JsonObject> self)
        {
            JsonCollection json = (JsonCollection)Json.Deserialize("[]");
            self.ForEach(item =>
            {
                json.AddObject(item);
            });

            return json;
        }
        #endregion
    }
}
