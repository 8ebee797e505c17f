/*
 * Defines the calls UserService delegates to, with one requester per platform mode. Each call
 * returns an iterator that UserService runs with StartCoroutine. Implementations report by setting
 * result on the Response passed in, which UserService reads after the iterator ends.
 */
using System.Collections;
using Or.Serialization;
using Brirezo.Types;


namespace Brirezo.Services
{
    public abstract class UserServiceRequester
    {
		public abstract IEnumerator GetMaintenance(UserService.Response response);
		public abstract IEnumerator CreateAccount(UserService.Response response);
		public abstract IEnumerator GetSavedata(UserService.Response response);
		public abstract IEnumerator SetSavedata(SavedataType type, UserService.Response response);
		public abstract IEnumerator SetGuestLinkage(UserService.Response response);
		public abstract IEnumerator GetWorlds(UserService.Response response);
		public abstract IEnumerator SelectWorld(JsonDictionary world, UserService.Response response);
		public abstract IEnumerator Login(UserService.Response response);

        protected void OutputResponse(string method, object response)
        {
        }
    }
}
