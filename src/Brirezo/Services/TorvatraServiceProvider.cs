/*
 * Returns the TorvatraService on this game object, adding the subclass for the configured store
 * platform when none is present yet.
 */
using UnityEngine;
using UniRx;
using Or.DI;

namespace Brirezo.Services
{
	/// <summary>
	/// Add to the same game object that should carry the TorvatraService component.
	/// </summary>
	public sealed class TorvatraServiceProvider : MonoBehaviour
	{
		#region Public methods

		public TorvatraService Initialize()
		{
			TorvatraService d = gameObject.GetComponent<TorvatraService>();
			if (null == d)
			{
				// An existing component is returned as is; a platform outside the three cases
				// leaves d null.
				switch (Container.Get<ConfigService>().general.SERVICE_PLATFORM)
				{
				case Brirezo.Types.ServicePlatform.TORVATRA: d = gameObject.AddComponent<TorvatraServiceAndroid>(); break;
				case Brirezo.Types.ServicePlatform.APPSTORE: d = gameObject.AddComponent<TorvatraServiceIos>(); break;
				case Brirezo.Types.ServicePlatform.GOOGLEPLAY: d = gameObject.AddComponent<TorvatraServiceGoogle>(); break;
				}
			}
			return d;
		}

		#endregion
	}
}
