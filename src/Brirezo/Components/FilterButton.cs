/*
 * Base for list filter buttons; holds the button and an overridable Layout.
 */
namespace Brirezo.Components
{
	using UnityEngine;
	using UnityEngine.UI;

	public class FilterButton : MonoBehaviour
	{
		public Button buttonUI;

		public virtual void Layout() { }
	}
}
