/*
 * Builds Model objects from JSON collections by reflection and reads typed values, with defaults,
 * from a raw dictionary.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Helpers
{
	public class ModelHelper
	{
		public class ParamFactory
		{
			private JsonDictionary m_raw;

			public ParamFactory(JsonDictionary raw)
			{
				m_raw = raw;
			}

			public
			bool Get (string key, bool defaultValue)
			{
				// Missing keys and null values both yield the default.
				if (!m_raw.ContainsKey (key) || null == m_raw [key]) {
					return defaultValue;
				}

				bool value;
				// Text that bool.TryParse rejects counts as true only when it is exactly "1", so
				// "0" or "yes" give false.
				if (!bool.TryParse (m_raw [key].ToString (), out value)) {
					value = (m_raw [key].ToString () == "1");
				}

				return value;
			}

			public
			long Get (string key, long defaultValue)
			{
				if (!m_raw.ContainsKey (key) || null == m_raw [key]) {
					return defaultValue;
				}

				return (long)m_raw [key];
			}

			public
			string Get (string key, string defaultValue)
			{
				if (!m_raw.ContainsKey (key) || null == m_raw [key]) {
					return defaultValue;
				}

				return (string)m_raw [key];
			}
		}

		public static T[] GetArray<T>(JsonCollection raws) where T : Model
		{
			return GetList<T> (raws).ToArray ();
		}

		public static List<T> GetList<T>(JsonCollection raws) where T : Model
		{
			Type type = typeof(T);
			// T must have a public constructor taking one JsonDictionary; otherwise ctor is null
			// and Invoke fails on the first element.
			System.Reflection.ConstructorInfo ctor = type.GetConstructor (new Type[] { typeof(JsonDictionary) });
			List<T> list = new List<T> ();
			raws.ForEach (delegate(JsonObject raw) 
			{
				T model = (T)ctor.Invoke (new object[] { (JsonDictionary)raw });
				list.Add (model);
			});
			return list;
		}
	}
}
