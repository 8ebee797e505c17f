/*
 * Fetches the user's save list through engine.user.GetSavedata, except under debug login, where it
 * skips the fetch. A null list after the fetch is reported as a network failure. OnViewAdd removes
 * the popup as soon as its view is added.
 */
using Brirezo.Core;
using System.Collections;

namespace Brirezo.Views
{
    public class RegistrationGetSavedataAction : Action<RegistrationGetSavedataView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            if (engine.config.general.IS_DEBUG_LOGIN)
            {
                yield break;
            }
            yield return engine.user.GetSavedata();
            if (engine.user.savedata == null)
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
