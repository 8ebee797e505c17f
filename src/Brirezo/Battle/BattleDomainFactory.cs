/*
 * Keeps the animation libraries used in battle and resolves a domain name plus linkage name to a
 * movie definition. A fixed set of libraries is created in the constructor under short keys. Skill
 * libraries are added at runtime with AddSkillDomain and searched by linkage name for "unit",
 * "field" and "screen" requests. ClearSkillDomain drops the skill libraries that were added as
 * unloadable. Visual-effect libraries are not stored: a new one is created from the key on every
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirezo.AS;


namespace Brirezo.Battle
{
	public class BattleDomainFactory
	{
		/// <summary>
		/// Filled once in the constructor and never changed afterwards.
		/// </summary>
		private Dictionary<string, ApplicationDomain> m_domains;		// battle
		/// <summary>
		/// Keyed by the caller's key. A linkage search takes the first library containing the name,
		/// in dictionary enumeration order.
		/// </summary>
		private Dictionary<string, ApplicationDomain> m_skillDomains; 	// unit & scenario

		public BattleDomainFactory()
		{
			m_domains = new Dictionary<string, ApplicationDomain>() {
				{ ("damage"), GetDomain("lwf/sp_damage.lwfdata/sp_damage") },
				{ ("playerSkill"), GetDomain("lwf/sp_playerSkill.lwfdata/sp_playerSkill") },
				{ ("unitSkill"), GetDomain("lwf/sp_unitSkill.lwfdata/sp_unitSkill") },
				{ ("scenario"), GetDomain("lwf/sp_scenario.lwfdata/sp_scenario") },
				{ ("bad_states"), GetDomain("lwf/sp_bad_states.lwfdata/sp_bad_states") },
                { ("emotion"), GetDomain("lwf/sp_emotion.lwfdata/sp_emotion") },
				{ ("ko"), GetDomain("lwf/sp_chara_KO.lwfdata/sp_chara_KO") },
				{ ("career_up_effect_n2"), GetDomain("lwf/sp_career_up_effect_n2.lwfdata/sp_career_up_effect_n2") },
                { ("battle_field_result"), GetDomain("lwf/sp_battle_field_result.lwfdata/sp_battle_field_result") },
                { ("fireworks"), GetDomain("lwf/sp_fireworks.lwfdata/sp_fireworks") },
                { ("dungeon"), GetDomain("lwf/sp_dungeon_battle.lwfdata/sp_dungeon_battle") },
            };

			m_skillDomains = new Dictionary<string, ApplicationDomain>();
		}

        /// <summary>
        /// Nothing is cached here. For example, key "x" gives the path
        /// "LwfdatasVisualEffect/VisualEffects/x.lwfdata/x".
        /// </summary>
        public Dictionary<string, ApplicationDomain> getVisualEffectDomain(string _key = "")
        {
			string _path = string.Empty;

            _path = "LwfdatasVisualEffect/VisualEffects/" +  _key + ".lwfdata/" + _key ;

			return new Dictionary<string, ApplicationDomain>() {
				{ _key, new ApplicationDomain(_path, false) }
			};
		}

		public MovieClass GetDefinition(string domainName, string linkageName, string extraKey = "")
		{
			// The protect variants share artwork with the plain ones, so "protectDamage" is looked
			// up as "damage".
			if (linkageName == "protectDamage") {
				linkageName = "damage";
			} else if (linkageName == "protectContinuous") {
				linkageName = "continuous";
			}

			ApplicationDomain domain = null;

			switch (domainName)
			{
				// "miss" and "damage" both read the damage library.
				case "miss":
				case "damage":
					domain = m_domains["damage"];
					break;

				case "unit":
				case "field":
				case "screen":
					// If no skill library contains the linkage, domain stays null and the method
					// returns null.
					foreach(KeyValuePair<string, ApplicationDomain> pair in m_skillDomains)
					{
						if (pair.Value.Contains(linkageName))
						{
							domain = pair.Value;
							break;
						}
					}
					break;

				default:
					// Any other name indexes the fixed set directly, so an unknown key throws
					// KeyNotFoundException.
					domain = m_domains[domainName];
					break;
			}

			// A linkage missing from the chosen library gives null rather than an exception.
			return (domain != null && domain.Contains (linkageName)) ? domain.GetDefinition (linkageName) : null;
		}

		public MovieClass GetDefinitionEx(string domainName, string linkageName, string extraKey = "")
		{
			ApplicationDomain domain = null;

			switch (extraKey)
			{
				case "VisualEffect":
					// For visual effects, domainName is the library file key, not a key into the
					// fixed set.
					domain = getVisualEffectDomain(domainName)[domainName];
                    break;
				default:
					domain = m_domains[domainName];
					break;
			}

			return (domain != null && domain.Contains(linkageName)) ? domain.GetDefinition(linkageName) : null;
		}


		/// <summary>
		/// An existing key is kept as it is and false is returned. The first registration wins.
		/// </summary>
		public bool AddSkillDomain(string key, string uri, bool unloadable)
		{
			if (!m_skillDomains.ContainsKey (key)) {
				m_skillDomains.Add (key, new ApplicationDomain (uri, unloadable));

				return true;
			}

			return false;
		}

        public void ClearSkillDomain()
		{
			// Keys are collected first because removing entries while enumerating Keys would throw
			// InvalidOperationException.
			List<string> keys = new List<string>();
			foreach(string key in m_skillDomains.Keys)
			{
				if (m_skillDomains[key].unloadable)
				{
					keys.Add(key);
				}
			}

			keys.ForEach(i => 
			{
				m_skillDomains.Remove(i);
			});
		}

		/// <summary>
		/// Every fixed library is created with unloadable set to false.
		/// </summary>
		private static ApplicationDomain GetDomain(string fileName)
		{
			return new ApplicationDomain (fileName, false);
		}
	}
}
