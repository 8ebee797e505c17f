/*
 * Caches one query object per query type and fills them from the master data in the app-init
 * response body. Get creates each query lazily on first use so later calls return the same
 * instance, and SetAppInit pushes each section of the body into its query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Queries;
using JSON = Or.Serialization.Json;

namespace Brirezo.Services
{
	public class MasterService : IService
	{
		Dictionary<string, Query> m_queries = new Dictionary<string, Query>();

		public T Get<T>() where T : Query
		{
			string key = typeof(T).Name;
			// The key is the bare type name, and the instance is built through the parameterless
			// constructor.
			if (!m_queries.ContainsKey(key)) { m_queries.Add(key, System.Activator.CreateInstance<T>()); }
			return (T)m_queries[key];
		}

		public void SetAppInit(JsonDictionary body)
		{
			// Inserts go to the MasterService registered in the container, reached through m.
			MasterService m = Container.Get<MasterService>();

			var jobs = (JsonCollection)body["jobs"];
			m.Get<Brirezo.Queries.Jobs>().Insert(jobs);

			var job_animations = (JsonDictionary)body["job_animations"];
			// Each job id becomes its own row; an entry "3" with an animation list is inserted as
			// job_id "3" plus that list.
			foreach (string job_id in job_animations.Keys)
			{
				m.Get<Brirezo.Queries.JobAnimations>().Insert(new JsonDictionary(new Hashtable()
				{
					{ "job_id", job_id },
					{ "animations", job_animations[job_id] },
				}));
			}

			var areas = (JsonCollection)body["areas"];
			m.Get<Brirezo.Queries.Areas>().Insert(areas);

			var locations = (JsonCollection)body["locations"];
			m.Get<Brirezo.Queries.Locations>().Insert(locations);

			var policyTypes = (JsonCollection)body["policy_types"];
			m.Get<Brirezo.Queries.PolicyTypes>().Insert(policyTypes);

			var attributes = (JsonCollection)body["attributes"];
			m.Get<Brirezo.Queries.Attributes>().Insert(attributes);

			// gacha_use_magic_bonus, card_price_items and hints_site are optional; the other
			// sections are read without a check.
			if (body.ContainsKey("gacha_use_magic_bonus"))
			{
				var magic_bonus = (JsonDictionary)body["gacha_use_magic_bonus"];
				m.Get<Brirezo.Queries.GachaUseMagicBonus>().Insert(magic_bonus);
			}

			if (body.ContainsKey("card_price_items"))
			{
				var items = (JsonCollection)body["card_price_items"];
				m.Get<Brirezo.Queries.CardPriceItems>().Insert(items);
			}

			m.Get<Brirezo.Queries.GachaMagics>().Insert(new JsonDictionary(new Hashtable()
			{
				{ "magic", body["gacha_magic"] },
			}));

			if (body.ContainsKey("hints_site"))
			{
				var hints = (JsonDictionary)body["hints_site"];
				m.Get<Brirezo.Queries.HintSite>().Insert(hints);
			}
		}
	}
}
