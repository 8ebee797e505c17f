/*
 * Comparison functions for sorting equipment records, looked up by a sort key such as price or
 * attack. Each sorts one numeric field in descending order and breaks ties with CompareWithNew,
 * which puts the higher equipment_seq_id first.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;

namespace Brirezo.Views.Item
{
    public class EquipmentSorts
    {
        private static Dictionary<string, Comparison<JsonDictionary>> _compareFunctions;

        public static Dictionary<string, Comparison<JsonDictionary>> compareFunctions
        {
            get
            {
                // Built on first access and then reused by every caller.
                if (_compareFunctions == null)
                {
                    _compareFunctions = new Dictionary<string, Comparison<JsonDictionary>>()
                    {
                        {"new",     CompareWithNew},
                        {"price",   CompareWithPrice},
                        {"attack",  CompareWithAttack},
                        {"mattack", CompareWithMAttack},
                        {"defence", CompareWithDefence},
                        {"mdefence",CompareWithMDefence},
                    };
                }
                return _compareFunctions;
            }
        }

        /// <summary>
        /// Descending by equipment_seq_id: a at 10 and b at 12 return 2, so b sorts before a.
        /// </summary>
        public static int CompareWithNew(JsonDictionary a, JsonDictionary b)
        {
            return (int)b["equipment_seq_id"] - (int)a["equipment_seq_id"];
        }
        public static int CompareWithPrice(JsonDictionary a, JsonDictionary b)
        {
            // Example: a at price 100 and b at 300 give 200, placing b first; equal prices fall
            // through to the sequence id.
            var result = (int)b["price"] - (int)a["price"];
            if (result != 0) return result;
            return CompareWithNew(a, b);
        }
        public static int CompareWithAttack(JsonDictionary a, JsonDictionary b)
        {
            var result = (int)b["attack"] - (int)a["attack"];
            if (result != 0) return result;
            return CompareWithNew(a, b);
        }
        public static int CompareWithMAttack(JsonDictionary a, JsonDictionary b)
        {
            var result = (int)b["mattack"] - (int)a["mattack"];
            if (result != 0) return result;
            return CompareWithNew(a, b);
        }
        public static int CompareWithDefence(JsonDictionary a, JsonDictionary b)
        {
            var result = (int)b["defence"] - (int)a["defence"];
            if (result != 0) return result;
            return CompareWithNew(a, b);
        }
        public static int CompareWithMDefence(JsonDictionary a, JsonDictionary b)
        {
            var result = (int)b["mdefence"] - (int)a["mdefence"];
            if (result != 0)
            {
                return result;
            }
            return CompareWithNew(a, b);
        }
    }
}
