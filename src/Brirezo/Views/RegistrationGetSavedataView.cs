/*
 * Empty view type that pairs with the save-list fetch action.
 */
using Brirezo.Core;

namespace Brirezo.Views
{
    public class RegistrationGetSavedataView : Brirezo.Core.View
    {
    }
}
