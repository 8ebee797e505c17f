/*
 * Runs a single LoadRequest on its own game object: it starts the request's coroutine, waits each
 * frame until isDone, then destroys itself, which triggers OnEnd.
 */
using UnityEngine;
using System.Collections;

namespace Brirezo.Services
{
	public sealed class AssetLoader : MonoBehaviour
	{
		#region Properties

		public LoadRequest request { get; private set; }

		#endregion


		#region Life

		public void Request(LoadRequest request)
		{
			if (null != this.request) { return; }

			StartCoroutine(InternalRequest(request));
		}

		IEnumerator InternalRequest(LoadRequest request)
		{
			this.request = request;

			yield return StartCoroutine(request.OnRequest());
			while (!request.isDone)
			{
				yield return null;
			}

			Destroy(gameObject);
		}

		#endregion
	

		#region Monobehaviour

		/// <summary>
		/// Also runs if the object is destroyed early, so OnEnd is called even for a request that
		/// never finished.
		/// </summary>
		void OnDestroy()
		{
			if (null != request)
			{
				request.OnEnd();
			}
			request = null;
		}

		#endregion
	}
}
