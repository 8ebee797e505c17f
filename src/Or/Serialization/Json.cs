/*
 * Thin wrappers over MiniJSON that log exceptions instead of throwing. Serialize returns null when
 * MiniJSON throws. Deserialize returns null for null or empty input, for a parse exception or for
 * a null result, and otherwise wraps the parsed value in a JsonObject.
 */
using System;
using MimeTia;
using UnityEngine;

namespace Or.Serialization
{
    /// <summary>
    /// JSONシリアライズ機能を提供します.
    /// 
    /// [JSON ⇔ Object]
    /// JsonObject Json.Deserialize(string json)
    /// string Json.Serialize(object obj)
    /// 
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// オブジェクトを JSON文字列 にシリアライズします.
        /// </summary>
        public static string Serialize(object obj)
        {
            string json = null;
            
            try
            {
                json = MiniJSON.Json.Serialize(obj);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }

            return json;
        }

        /// <summary>
        /// JSON文字列 をオブジェクトにデシリアライズします.
        /// </summary>
        public static JsonObject Deserialize(string json)
        {
            object o = null;
            
            // Returns before parsing, so empty input gives null without a log entry.
            if(string.IsNullOrEmpty(json)){ return null; }

            try
            {
                o = MiniJSON.Json.Deserialize(json);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }

            if(null == o){ return null; }
            return new JsonObject(o);
        }
    }
}
