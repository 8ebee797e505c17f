/*
 * Job filter popup action with no behaviour beyond the shared base.
 */
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Views
{
	public class JobFilterPopupAction : FilterPopupAction<JobFilterPopupView>
	{}
}
