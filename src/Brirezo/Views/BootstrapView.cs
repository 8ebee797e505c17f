/*
 * Empty view type that BootstrapAction is bound to.
 */
using Brirezo.Core;
using UnityEngine;

namespace Brirezo.Views {

    public class BootstrapView : Brirezo.Core.View {
    }
}
