/*
 * Builds talk commands from JSON by reflection. CreateCommand joins a namespace prefix with the
 * title-cased command_type into a type name, resolves that name once, caches the type and
 * constructs it with the raw dictionary. CreateCommands wraps a node's children in a CommandSet
 * and builds each child through the virtual Build, which returns null here, so a subclass has to
 * supply it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Talk.Commands;
using Or.Serialization;
using Brirezo.Battle.Extensions;
using System.Collections;

namespace Brirezo.Talk
{
    public class CommandBuilder
    {
        /// <summary>
        /// Static, so every builder shares it; types that resolve are cached for the rest of the
        /// process.
        /// </summary>
        private static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        private TalkEngine m_engine;

        public TalkEngine engine
        {
            get
            {
                if (!(m_engine != null)) m_engine = UnityEngine.Object.FindObjectOfType<TalkEngine>();
                return m_engine;
            }
        }

        public virtual Core.Command Build(JsonDictionary raw)
        {
            return null;
        }

        protected Core.Command CreateCommand(string prefix, JsonDictionary raw)
        {
            string key = prefix + raw["command_type"].ToString().ToTitleCase();

            if (!typeCache.ContainsKey(key))
            {
                var type = Type.GetType(key);

                if (type == null)
                {
                    // Names that do not resolve are never cached, so they are looked up again on
                    // each call.
                    return null;
                }

                typeCache.Add(key, type);
            }

            return Activator.CreateInstance(typeCache[key], raw) as Core.Command;
        }

        protected CommandSet CreateCommands(Hashtable hash)
        {
            return CreateCommands(hash.ToJson());
        }

        protected CommandSet CreateCommands(JsonDictionary raw)
        {
            var children = (JsonCollection)raw["children"];

            CommandSet command = new CommandSet(raw);

            // Whatever Build returns, null included, is passed to Entry.
            foreach (JsonDictionary child in children)
            {
                command.Entry(Build(child));
            }

            return command;
        }
    }
}
