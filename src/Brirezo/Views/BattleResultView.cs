/*
 * Declares an empty View subclass that adds no fields or behavior to Brirezo.Core.View.
 */
using UnityEngine;

using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class BattleResultView : Brirezo.Core.View
    {
    }
}
