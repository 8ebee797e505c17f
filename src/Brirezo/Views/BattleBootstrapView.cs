/*
 * Declares the view type that BattleBootstrapAction is bound to, adding no members to View.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    

    public class BattleBootstrapView : View
    {
    }
}
