/*
 * Turns JSON command descriptions into scenario Command objects. Build is the override point and
 * returns null here. CreateCommand builds a type name from a prefix and the title-cased
 * command_type, resolves the type through a static cache and constructs it with the raw
 * dictionary. CreateCommands wraps children in a CommandSet, calling Build on each child.
 */
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.Battle.Extensions;

namespace Brirezo.Scenario
{
	public class CommandBuilder
	{
        private ScenarioEngine m_engine;
        /// <summary>
        /// Shared by every builder instance, so each type name is resolved once per process.
        /// </summary>
        private static Dictionary<string, System.Type> typeCache = new Dictionary<string, System.Type>();

        /* properties */
        public ScenarioEngine engine {
            get { return m_engine ?? (m_engine = Object.FindObjectOfType<ScenarioEngine>()); }
        }

		/* protected inherit methods */
		public virtual Core.Command Build(JsonDictionary raw)
		{
			return null;
		}

        /* protected methods */
        protected Scenario.Core.Command CreateCommand(string prefix, JsonDictionary raw)
        {
            var typeName = prefix + raw["command_type"].ToString().ToTitleCase();
            if (!typeCache.ContainsKey(typeName)) {
                var type = System.Type.GetType(typeName);
                // Names that do not resolve return null and are not cached, so they are looked up
                // again on each call.
                if (type == null) return null;
                typeCache.Add(typeName, type);
            }
			// The resolved type needs a constructor taking the JsonDictionary, and the cast yields
			// null for a type that is not a Command.
			return System.Activator.CreateInstance(typeCache[typeName], raw) as Core.Command;
        }

        protected Scenario.Commands.CommandSet CreateCommands(System.Collections.Hashtable hash)
        {
            return CreateCommands(hash.ToJson());
        }

        protected Scenario.Commands.CommandSet CreateCommands(JsonDictionary raw)
        {
            var children = (JsonCollection)raw["children"];
            var cs = new Scenario.Commands.CommandSet(raw);
            foreach (JsonObject child in children)
            {
                // Whatever Build returns, including null, is entered into the set.
                cs.Entry(this.Build((JsonDictionary)child));
            }
            return cs;
        }
	}
}
