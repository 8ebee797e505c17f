/*
 * Turns battle JSON into Command objects. Subclasses override Build to choose the command for each
 * entry. CreateCommand instantiates a class found by name through reflection, and CreateCommands
 * builds a CommandSet by passing each child entry to Build.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Battle.Core;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Commands;

namespace Brirezo.Battle
{
    public class CommandBuilder
    {
        //--------------------
        // リフレクションのタイプを保存する用
        //--------------------

        private static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        private BattleEngine m_engine = null;
        public BattleEngine engine
        {
            get
            {
                // Finds the engine in the scene on first use and caches it; the lookup repeats for
                // as long as none is found.
                return (m_engine != null) ? m_engine : (m_engine = GameObject.FindObjectOfType<BattleEngine>());
            }
        }

        public virtual Command Build(JsonDictionary raw)
        {
            // CreateCommands passes Build's result straight to Entry, so this base version feeds
            // it null.
            return null;
        }

        protected Command CreateCommand(string prefix, JsonDictionary raw)
        {
            // The class name is the prefix followed by command_type after the ToTitleCase
            // extension.
            string className = prefix + raw["command_type"].ToString().ToTitleCase();
            if (!typeCache.ContainsKey(className))
            {
                Type type = Type.GetType(className);
                if (type == null)
                {
                    // An unknown name returns null and is not cached, so the lookup is repeated on
                    // the next call.
                    return null;
                }
                typeCache.Add(className, type);
            }
            // The type needs a constructor taking the raw dictionary; the result is null when the
            // instance is not a Command.
            return Activator.CreateInstance(typeCache[className], raw) as Command;
        }

        protected CommandSet CreateCommands(Hashtable hash)
        {
            return CreateCommands(hash.ToJson());
        }

        protected CommandSet CreateCommands(JsonDictionary raw)
        {
            // raw must contain a children collection, and each child goes through the overridable
            // Build.
            var children = (JsonCollection)raw["children"];
            var result = new CommandSet(raw);
            foreach (JsonObject item in children)
            {
                result.Entry(Build((JsonDictionary)item));
            }
            return result;
        }
    }
}
