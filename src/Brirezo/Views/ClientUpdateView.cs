/*
 * Empty view type that ClientUpdateAction is bound to.
 */
using Brirezo.Core;
using UnityEngine;

namespace Brirezo.Views {

	public class ClientUpdateView : Brirezo.Core.View
	{
	}
}
