/*
 * Placeholder action for the Apple shop screen; its view load finishes at once, without loading or
 * binding anything.
 */
using Brirezo.Commands;
using Brirezo.Components.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;

namespace Brirezo.Views
{
    public class AppleShopAction : Brirezo.Core.Action<AppleShopView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Ends the load coroutine immediately, so the view is ready on the first step.
            yield break;
        }
    }
}
