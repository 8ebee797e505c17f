/*
 * Typed query over Location rows; adds nothing to Query<T>.
 */
using Brirezo.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Queries
{
	public class Locations : Query<Location>
	{
		public Locations () { }
	}
}
