using UnityEngine;
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Views.Territory;
using System.Collections.Generic;


namespace Brirezo.Views
{
    /// <summary>
    /// Card box list screen; loading does no work, so the view shows only what it holds itself.
    /// </summary>
    public class TerritoryCardBoxListAction : Action<TerritoryCardBoxListView>
    {

        protected override IEnumerator OnViewLoad(ViewLoadEvent ev) {
            yield break;
        }

    }

}
