/*
 * Get needs jobId and jobRank to match together, returning the first such row or null.
 */
using Brirezo.Core;
using Brirezo.Models;
using Or;
using Or.DI;
using Or.Net;
using Or.Serialization;
using UnityEngine;
using System.Linq;

namespace Brirezo.Queries
{
	public class Jobs : Query<Job>
	{
		public Jobs () { }
		public Job Get (int jobId, int jobRank) {
			return rows.Where(i => i.jobId == jobId && i.jobRank == jobRank).FirstOrDefault();
		}
	}
}
