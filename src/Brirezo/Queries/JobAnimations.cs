/*
 * Typed query over JobAnimation rows; adds nothing to Query<T>.
 */
using Brirezo.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Queries
{
	public class JobAnimations : Query<JobAnimation>
	{
		public JobAnimations () { }
	}
}
