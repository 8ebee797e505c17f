/*
 * Comparison functions for sorting expander records, looked up by sort key. Ties cascade: the
 * capacity comparisons fall back to CompareWithUsedCost. That falls back to CompareWithNew, which
 * compares new, then get_at, then expander_seq_id, each larger first.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;

namespace Brirezo.Views.Item
{
    public class ExpanderSorts
    {
        
        private static Dictionary<string, Comparison<JsonDictionary>> _compareFunctions;

        public static Dictionary<string, Comparison<JsonDictionary>> compareFunctions
        {
            get
            {
                // Created on first access and then reused.
                if (_compareFunctions == null)
                {
                    _compareFunctions = new Dictionary<string, Comparison<JsonDictionary>>()
                    {
                        {"new",         CompareWithNew},
                        {"capacity_asc",CompareWithCostAsc},
                        {"capacity_desc",CompareWithCostDesc},
                    };
                }
                return _compareFunctions;
            }
        }

        public static int CompareWithNew(JsonDictionary a, JsonDictionary b)
        {
           
           var result = (int)b["new"] - (int)a["new"];      //new属性がないと落ちる
            if (result != 0)
            {
                return result;
            }
			// get_at is ordered as a string, larger first, not parsed into a time.
			result = String.Compare( (string)b["get_at"], (string)a["get_at"]);			//get_at属性がないと落ちる(get_atがnullだったり、ブランクだと落ちる?)
            if (result != 0)
            {
                return result;
            }
            return (int)b["expander_seq_id"] - (int)a["expander_seq_id"];
        }
        public static int CompareWithUse(JsonDictionary a, JsonDictionary b)
        {
            // Larger update_at first, then the CompareWithNew cascade.
            var result = (int)b["update_at"] - (int)a["update_at"];		//update_at属性がないと落ちる
            if (result != 0)
            {
                return result;
            }
            return CompareWithNew(a, b);
        }
        public static int CompareWithCostAsc(JsonDictionary a, JsonDictionary b)
        {
            // Ascending by remaining room, capacity minus used_cost: a at 10−4=6 and b at 10−7=3
            // give 3, so b comes first.
            var result = (int)(a["capacity"]) - (int)(a["used_cost"]) - ((int)(b["capacity"]) - (int)(b["used_cost"]));
            if (result != 0)
            {
                return result;
            }
            return CompareWithUsedCost(a, b);
        }

        public static int CompareWithCostDesc(JsonDictionary a, JsonDictionary b)
        {
            // Same remaining-room measure as CompareWithCostAsc, but with the larger room first.
            var result = (int)(b["capacity"]) - (int)(b["used_cost"]) - ((int)(a["capacity"]) - (int)(a["used_cost"]));
            if (result != 0)
            {
                return result;
            }
            return CompareWithUsedCost(a, b);
        }

        public static int CompareWithUsedCost(JsonDictionary a, JsonDictionary b)
        {
            int result = 0;
            // Larger used_cost first; equal costs go to CompareWithNew.
            result = (int)b["used_cost"] - (int)a["used_cost"];
            if (result != 0)
            {
                return result;
            }
            return CompareWithNew(a, b);
        }
    }
}
