/*
 * Action for the unit menu view; it adds no behavior beyond an empty constructor.
 */
using Brirezo.Core;
using UnityEngine;
using Brirezo.Components;

using Brirezo.Models;
using Brirezo.Net;

using Brirezo.Types;

namespace Brirezo.Views
{
	public class AllUnitMenuAction : Action<AllUnitMenuView>
	{
		public AllUnitMenuAction()
		{

		}
	}
}
