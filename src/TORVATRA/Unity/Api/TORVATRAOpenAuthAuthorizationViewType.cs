/*
 * Authorization view shown full screen, the zero value, or as a dialog.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOpenAuthAuthorizationViewType
	{
		TORVATRAOpenAuthAuthorizationViewTypeFullScreen,
		TORVATRAOpenAuthAuthorizationViewTypeDialog
	}
}
