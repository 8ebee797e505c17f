/*
 * Holds the LWF test screen's background renderer and the list of LWF file names.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    using UnityEngine;

    public class TestLWFView : View
    {
        public SpriteRenderer background;
        public string[] lwfFileNames;
    }
}
