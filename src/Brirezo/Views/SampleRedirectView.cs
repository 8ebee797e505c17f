/*
 * Empty view for the redirect sample, declaring no references.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class SampleRedirectView : Brirezo.Core.View
	{
	}
}
