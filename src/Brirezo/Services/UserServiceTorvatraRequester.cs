/*
 * Implements the requester for the non-guest mode. Every call except CreateAccount finishes at
 * once and leaves the response as it was passed in, so UserService finds no new result.
 */
using Or.Serialization;
using System.Collections;
using Brirezo.Types;
using System;


namespace Brirezo.Services
{
    public sealed class UserServiceTorvatraRequester : UserServiceRequester
    {
        public override IEnumerator GetMaintenance(UserService.Response response)
        {
            yield break;
        }

		/// <summary>
		/// This method is not an iterator, so the exception is thrown at the call itself, inside
		/// UserService's create-account coroutine, before StartCoroutine receives anything.
		/// </summary>
		public override IEnumerator CreateAccount(UserService.Response response)
		{
			throw new NotSupportedException();
		}

        public override IEnumerator GetSavedata(UserService.Response response)
        {
            yield break;
        }

		public override IEnumerator SetSavedata(SavedataType type, UserService.Response response)
		{
			yield break;
		}

		public override IEnumerator SetGuestLinkage(UserService.Response response)
		{
			yield break;
		}

		public override IEnumerator GetWorlds(UserService.Response response)
		{
			yield break;
		}

		public override IEnumerator SelectWorld(JsonDictionary world, UserService.Response response)
		{
			yield break;
		}

		public override IEnumerator Login(UserService.Response response)
		{
			yield break;
		}
	}
}
