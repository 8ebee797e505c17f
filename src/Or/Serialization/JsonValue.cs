/*
 * Wraps loosely typed values, such as the dictionaries and lists a JSON parser produces, in a tree
 * of JsonObject nodes. The JsonObject constructor turns an IDictionary into a JsonDictionary and
 * any other ICollection into a JsonCollection. Those containers wrap each element through
 * JsonObject.Create, so the conversion recurses through the whole input. Other values are stored
 * as they are and read back through the indexers or the implicit conversions, most of which parse
 * the value's ToString text. Null inputs stay null entries rather than being wrapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Or.Serialization
{
	// JSONの値型
	//※List<JsonObject> は使えない、配列解析が面倒なので
	public class JsonObject
	{
		//型値
		protected object m_value;
		
		//コンストラクタ
		public JsonObject(object value)
		{
			//辞書に変換
			if(value is IDictionary) {
				// IDictionary also implements ICollection, so this test has to run before the
				// collection test; otherwise dictionaries would become lists of their entries.
				m_value = new JsonDictionary(value as IDictionary);
			}
			//コレクションに変換
			else if(value is ICollection) {
				m_value = new JsonCollection(value as ICollection);
			}
			else {
				// Numbers, booleans, strings and other non-collection values are stored unchanged.
				// A string is not an ICollection, so it stays primitive.
				m_value = value;
			}
		}

		//辞書にして返す
		public JsonDictionary dictionary {
			get {
				// Yields null instead of throwing when the value is not a dictionary; IsDictionary
				// tells the two cases apart.
				return (m_value as JsonDictionary);
			}
		}
		
		//配列にして返す
		public JsonCollection collection {
			get {
				return (m_value as JsonCollection);
			}
		}

		//生成
		public static JsonObject Create(object value)
		{
			// A null value stays a null entry in containers. An existing JsonObject is returned as
			// is, so wrapping an already wrapped value does not nest it.
			if(value==null){
				return null;
			}
			
			if(value is JsonObject) {
				return value as JsonObject;
			}

			return new JsonObject(value);
		}

		//ハッシュ値取得 ------------------------------------
		public JsonObject this[string key]{
			get{
				var dict = m_value as JsonDictionary;
				if(dict==null) {
					// A value that is not a dictionary raises InvalidCastException. A missing key
					// raises the KeyNotFoundException of the Dictionary indexer.
					throw GetInvalidCastException(dict);;
				}
				return dict[key];
			}
			set{
				var dict = m_value as JsonDictionary;
				if(dict==null) {
					throw GetInvalidCastException(dict);;
				}
				// Stores the given JsonObject directly, adding the key or replacing its value;
				// null is kept as a null entry.
				dict[key] = value;
			}
		}

		//配列取得 ------------------------------------
		public JsonObject this[int index]{
			get{
				var col = m_value as JsonCollection;
				if(col==null) {
					throw GetInvalidCastException(col);
				}
				// List checks the range, so an index outside 0..Count-1 throws
				// ArgumentOutOfRangeException.
				return col[index];
			}
			set{
				var col = m_value as JsonCollection;
				if(col==null) {
					throw GetInvalidCastException(col);
				}
				col[index] = value;
			}
		}

		//デバッグ出力
		public override string ToString()
		{
			// Containers do not override ToString here, so a dictionary or collection yields the
			// inherited text, not serialized JSON.
			return m_value.ToString();
		}

		//キャストエラー
		static InvalidCastException GetInvalidCastException(object value)
		{
			string valueText = ((value!=null) ? value.ToString() : "null");
			return new InvalidCastException(string.Format("invalid cast: {0}", valueText));
		}

		//辞書タイプか
		public bool IsDictionary
		{
			get {
				return m_value is JsonDictionary;
			}
		}

		//配列タイプか
		public bool IsCollection
		{
			get {
				return m_value is JsonCollection;
			}
		}

		//プライミティブタイプか
		public bool IsPrimitive
		{
			get {
				// Anything the constructor did not turn into a container counts as primitive.
				return !IsDictionary && !IsCollection;
			}
		}

		//コレクションにキャストして返す
		public static implicit operator JsonCollection(JsonObject target)
		{
			if(target==null) {
				return null;
			}
			// Because the conversion is implicit, assigning a node that holds a dictionary or
			// primitive to a JsonCollection variable gives null rather than throwing.
			return target.m_value as JsonCollection;
		}

		//辞書にキャストして返す
		public static implicit operator JsonDictionary(JsonObject target)
		{
			if(target==null) {
				return null;
			}
			return target.m_value as JsonDictionary;
		}

		//文字列にキャストして返す
		public static implicit operator string(JsonObject target)
		{
			if(target==null) {
				return null;
			}
			// Uses ToString, so a container converts to its inherited type text rather than
			// failing.
			return target.ToString();
		}
		
		//整数にキャストして返す
		public static implicit operator long(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			// Numeric conversions go through text, so a stored long 42 and a string "42" both give
			// 42. A stored 1.5 makes long.Parse throw FormatException, and text out of range
			// throws OverflowException. A null node gives 0.
			return long.Parse(target.m_value.ToString());
		}

		//整数(int)にキャストして返す
		public static implicit operator int(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			return int.Parse(target.m_value.ToString());
		}

		//整数(short)にキャストして返す
		public static implicit operator short(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			return short.Parse(target.m_value.ToString());
		}

		//整数(sbyte)にキャストして返す
		public static implicit operator sbyte(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			// sbyte accepts only -128..127; for example "200" throws OverflowException.
			return sbyte.Parse(target.m_value.ToString());
		}

		//整数(unsigned long)にキャストして返す
		public static implicit operator ulong(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			return ulong.Parse(target.m_value.ToString());
		}

		//整数(unsigned int)にキャストして返す
		public static implicit operator uint(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			return uint.Parse(target.m_value.ToString());
		}

		//整数(unsigned short)にキャストして返す
		public static implicit operator ushort(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			return ushort.Parse(target.m_value.ToString());
		}

		//整数(unsigned byte)にキャストして返す
		public static implicit operator byte(JsonObject target)
		{
			if(target==null) {
				return 0;
			}
			// byte accepts only 0..255, so "-1" throws.
			return byte.Parse(target.m_value.ToString());
		}

		//実数(float)にキャストして返す
		public static implicit operator float(JsonObject target)
		{
			if(target==null) {
				return 0.0f;
			}
			// float.Parse and double.Parse use the current culture, so the decimal separator in
			// the stored text must match it.
			return float.Parse(target.m_value.ToString());
		}

		//実数(double)にキャストして返す
		public static implicit operator double(JsonObject target)
		{
			if(target==null) {
				return 0.0;
			}
			return double.Parse(target.m_value.ToString());
		}

		//論理値にキャストして返す
		public static implicit operator bool(JsonObject target)
		{
			if(target==null) return false;
			// Empty text is false. Next "true" or "false" is tried in any letter case, then
			// integer text, where any non-zero number is true ("2" gives true, "0" gives false).
			// Anything else, such as "yes", throws InvalidCastException.
			if(String.IsNullOrEmpty(target.m_value.ToString()))return false;
			
			bool result;
			if(bool.TryParse(target.m_value.ToString(),out result)) {
				return result;
			}
			
			int num;
			if(int.TryParse(target.m_value.ToString(),out num)) {
				return !(num==0);
			}
			
			throw GetInvalidCastException(target.m_value);
		}
	}

	// JSONの辞書
	public class JsonDictionary : Dictionary<string, JsonObject>
	{
		//コンストラクタ
		public JsonDictionary(IDictionary values=null)
		{
			//コピー
			if(values!=null) {
				// Keys are read with "as string", so a non-string key becomes null, which
				// Dictionary.Add rejects with ArgumentNullException.
				foreach(DictionaryEntry e in values) {
					AddObject(e.Key as string,e.Value);
				}
			}
		}

		//オブジェクトとして追加
		public void AddObject(string key,object value)
		{
			// Add throws ArgumentException for a key that already exists; the string indexer of
			// JsonObject replaces instead.
			Add(key,JsonObject.Create(value));
		}
	}
	
	//JSONコレクション
	public class JsonCollection : List<JsonObject>
	{
		//コンストラクタ
		public JsonCollection(ICollection values=null)
		{
			//コピー
			if(values!=null) {
				// Elements are wrapped in source order, nested containers recursively, and null
				// elements stay null.
				foreach(var e in (IEnumerable)values) {
					Add(JsonObject.Create(e));
				}
			}
		}

		//オブジェクトとして追加
		public void AddObject(object value)
		{
			Add(JsonObject.Create(value));
		}
	}
}
