/*
 * Defines the view for the skeleton test screen, which holds no scene references.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    using UnityEngine;

    public class TestSkeletonView : View
    {
    }
}
