/*
 * Shared base for filter popup actions, limited to views derived from FilterPopupView.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using UnityEngine;

namespace Brirezo.Views
{
    public class FilterPopupAction<T> : Action<T> where T : FilterPopupView
	{}
}
