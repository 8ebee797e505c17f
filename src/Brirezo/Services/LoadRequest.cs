/*
 * A unit of loading work that queues itself with the AssetLoadService; subclasses supply the
 * loading coroutine in OnRequest and teardown in OnEnd.
 */
using UnityEngine;
using System.Collections;
using Or.DI;

namespace Brirezo.Services
{
	public abstract class LoadRequest : LoadProgress
	{
		#region Properties

		public bool isLoading { get; private set; }

		#endregion


		#region Constructor

		protected LoadRequest()
		{
		}

		#endregion


		#region Abstract methods

		public abstract IEnumerator OnRequest();

		public abstract void OnEnd();

		#endregion


		#region Life

		public void Request()
		{
			// isLoading keeps a second Request call from queuing the same object twice.
			if (isLoading) { return; }
			isLoading = true;

			Container.Get<AssetLoadService>().AddRequest(this);
		}

		public void Stop()
		{
			Container.Get<AssetLoadService>().RemoveRequest(this);
		}

		#endregion
	}
}
