/*
 * Holds the yes and no buttons that LargeBossReopenPopupAction wires to retry and give up.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;


namespace Brirezo.Views
{
    public class LargeBossReopenPopupView : Brirezo.Core.View
    {
        public Button yesButton;
        public Button noButton;
    }
}
