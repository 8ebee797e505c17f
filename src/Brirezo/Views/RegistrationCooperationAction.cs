/*
 * Loads its view and ends at once; it wires no buttons and fills in no fields.
 */
using Or.DI;
using Or.Serialization;
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
    public class RegistrationCooperationAction : Core.Action<RegistrationCooperationView>
    {
        protected override IEnumerator OnViewLoad(Core.ViewLoadEvent eventData)
        {
            yield break;
        }
    }
}
