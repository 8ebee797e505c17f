/*
 * Handler shape for removed-action notifications: receives an ActionResult and returns nothing.
 */
namespace Brirezo.Core
{
	public delegate void OnRemovedActionDelegate(ActionResult result);
}
