/*
 * Exposes the single button of the palette test screen.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    using UnityEngine.UI;

    public class TestPaletteView : View
    {
        public Button helloButton;
    }
}
