/*
 * Fields that LogPopupAction fills in: the header with its close button, the row container and the
 * row template.
 */
using Brirezo.Components;
using Brirezo.Core;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class LogPopupView: Brirezo.Core.View
	{
		public PopupHeader header;
		public GameObject contentArea;
		public LogText logText;
	}
}
