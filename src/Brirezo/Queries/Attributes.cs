/*
 * Typed query over Attribute rows; adds nothing to Query<T>.
 */
using Brirezo.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Queries
{
	public class Attributes : Query<Brirezo.Models.Attribute>
	{
		public Attributes () { }
	}
}
