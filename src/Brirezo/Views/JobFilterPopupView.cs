/*
 * Job filter popup view; adds nothing to the shared filter popup layout.
 */
namespace Brirezo.Views
{
	public class JobFilterPopupView : FilterPopupView
	{}
}
