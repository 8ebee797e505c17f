/*
 * Creates a guest account only when all three conditions hold: the platform is a guest platform,
 * no guest account exists yet, and debug login is off. Otherwise it ends without doing anything.
 * If no account exists after the creation call, it reports a network failure. OnViewAdd removes
 * the popup once its view is added.
 */
using Brirezo.Core;
using System.Collections;

namespace Brirezo.Views
{
    public class RegistrationGuestAccountAction : Action<RegistrationGuestAccountView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            if (!engine.config.general.IS_GUEST_PLATFORM)
            {
                yield break;
            }
            if (engine.user.existsGuestAccount)
            {
                yield break;
            }
            if (engine.config.general.IS_DEBUG_LOGIN)
            {
                yield break;
            }
            yield return engine.user.CreateGuestAccount();
            if (!engine.user.existsGuestAccount)
            {
                engine.error.NetworkFailed();
            }
        }

        private void OnViewAdd()
        {
            RemoveSelf();
        }
    }
}
