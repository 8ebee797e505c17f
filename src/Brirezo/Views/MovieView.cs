/*
 * View type bound to MovieAction, with no fields.
 */
using UnityEngine;

namespace Brirezo.Views
{
	public class MovieView : Brirezo.Core.View
	{
	}
}
