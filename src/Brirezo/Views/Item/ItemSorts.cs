/*
 * Orders item records, held as JSON dictionaries, for list sorting. Each comparison puts the
 * larger value first. The "new" order ranks by the new flag, then by the get_at string, then by
 * item_id. The "price" order ranks by total value, which is price times quantity, and breaks ties
 * with the "new" order. The same two orders are also exposed as static methods.
 */
using System.Collections.Generic;
using Or.Serialization;

namespace Brirezo.Views.Item
{
	public class ItemSorts
	{
		static Dictionary<string, System.Comparison<JsonDictionary>> _compareFunctions;
		public static Dictionary<string, System.Comparison<JsonDictionary>> compareFunctions {
			get {
				// The table is built on the first read and the same instance is returned after
				// that. Sort code can look up a comparison by key ("new" or "price").
				if (_compareFunctions == null) {
					_compareFunctions = new Dictionary<string, System.Comparison<JsonDictionary>> () {
						{ "new", (JsonDictionary a, JsonDictionary b) => {
								// b minus a gives a descending order: if a has new=0 and b has
								// new=1, r is 1, so a sorts after b and new items come first.
								int r = (int)b["new"] - (int)a["new"];
								if (r != 0) return r;
								r = string.Compare((string)b["get_at"], (string)a["get_at"]);
								if (r != 0) return r;
								return (int)b["item_id"] - (int)a["item_id"];
							}
						},
						{ "price", (JsonDictionary a, JsonDictionary b) => {
								// Compares total stack value: a (price 10, quantity 3, total 30)
								// against b (price 5, quantity 2, total 10) gives r = -20, so a
								// sorts first.
								int r = (int)b["price"] * (int)b["quantity"] - (int)a["price"] * (int)a["quantity"];
								if (r != 0) return r;
								return CompareWithNew(a, b);
							}
						},
					};
				}
				return _compareFunctions;
			}
		}

        /// <summary>
        /// Every record compared here needs "new", "get_at" and "item_id" entries, or the casts
        /// fail.
        /// </summary>
        public static int CompareWithNew(JsonDictionary a, JsonDictionary b)
        {
            int r = (int)b["new"] - (int)a["new"];
            if (r != 0) return r;
            r = string.Compare((string)b["get_at"], (string)a["get_at"]);
            if (r != 0) return r;
            return (int)b["item_id"] - (int)a["item_id"];
        }
        public static int CompareWithPrice(JsonDictionary a, JsonDictionary b)
        {
            // Same ordering as the "price" entry in compareFunctions: higher price times quantity
            // first, with ties passed to CompareWithNew.
            int r = (int)b["price"] * (int)b["quantity"] - (int)a["price"] * (int)a["quantity"];
            if (r != 0) return r;
            return CompareWithNew(a ,b);
        }
	}
}
