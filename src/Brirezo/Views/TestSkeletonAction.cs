/*
 * Binds an empty action to the skeleton test view, adding no behaviour of its own.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;

    public class TestSkeletonAction : Action<TestSkeletonView>
    {
    }
}
