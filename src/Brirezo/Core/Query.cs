/*
 * Keeps an in-memory list of one Model type, filled with ready rows or with rows built from JSON.
 */
using System;
using System.Collections.Generic;
using Or;
using Or.Serialization;

namespace Brirezo.Core {
	public abstract class Query {
		protected Query () {}
	}

	public abstract class Query<T> : Query where T : Model {
		
		private List<T> m_rows = new List<T>();

		protected Query () {}		

		#region properties

		public List<T> rows { get { return m_rows; } }
		#endregion

		#region public methods

		public void Insert (T row) {
			m_rows.Add(row);
		}

		public void Insert (JsonDictionary raw) {
			// T needs a public constructor taking a single JsonDictionary, or
			// Activator.CreateInstance throws.
			m_rows.Add(Activator.CreateInstance(typeof(T), new object[] { raw }) as T);
		}

		public void Insert (JsonCollection raws) {
		 	foreach (JsonObject raw	 in raws) {
		 		// Every element must be a JsonDictionary, or the cast throws.
		 		Insert((JsonDictionary)raw);
		 	}
		}

		public void Remove (T row) {
			m_rows.Remove(row);
		}

		public void Clear () {
			m_rows.Clear();
		}
		#endregion
	}
}
