/*
 * Empty view type that pairs with the guest account action.
 */
using Brirezo.Core;

namespace Brirezo.Views
{
    public class RegistrationGuestAccountView : Brirezo.Core.View
    {
    }
}
