/*
 * Abstract base for data objects built from a JsonDictionary. The raw-taking constructor hands the
 * dictionary to the subclass's Initialize, which reads fields through GetSafeValue.
 */
using System;
using Or;
using Or.Serialization;

namespace Brirezo.Core {
	public abstract class Model {

		public Model(JsonDictionary raw) {
			// This runs before the derived constructor body, so Initialize cannot rely on anything
			// that body sets.
			Initialize(raw);
		}

		/// <summary>
		/// 一般コンストラク
		/// </summary>
		public Model(){}
		
        #region implements

		protected T GetSafeValue<T>(JsonDictionary container, string key) {
			return GetSafeValue<T>(container, key, default(T));
        }

		protected T GetSafeValue<T>(JsonDictionary container, string key, T defaultValue) {
            if(container.ContainsKey(key)) {
                return (T)Convert.ChangeType(container[key], typeof(T));
            }
            return defaultValue;
        }
		#endregion

		#region abstracts

		protected abstract void Initialize(JsonDictionary raw);

		#endregion
	}
}
