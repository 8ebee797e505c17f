using UnityEngine;
using Brirezo.Configs;
using Brirezo.Core;

namespace Brirezo.Services
{
	public class ConfigService : ScriptableObject, IService
	{
		#region Properties

		[SerializeField]
		protected General m_general;
		protected General m_generalInstance;
		protected Asset m_asset;

		public General general
		{
			get
			{
				// Instantiate copies the serialized settings so runtime edits go to the copy, not
				// the stored asset; the name is copied back because Unity appends "(Clone)" to
				// instantiated objects.
				if (null == m_generalInstance)
				{
					m_generalInstance = Instantiate(m_general);
					m_generalInstance.name = m_general.name;
				}
				return m_generalInstance;
			}
		}

		public Asset asset { get { return m_asset; } }

		public static ConfigService instance
		{
			get
			{
				// Loads from Resources on each access; without the asset a new in-memory instance
				// is created, and either way asset is made non-null.
				var self = Resources.Load<ConfigService>("Core/ConfigService");
				if (null == self) { self = ScriptableObject.CreateInstance<ConfigService>(); }
				if (null != self && null == self.asset) { self.m_asset = new Asset(); }
				return self;
			}
		}

		#endregion


		#region Config

		public void SetupLoginUri(string loginUri)
		{
			loginUri = UriReplace(loginUri);
			general.LOGIN_URI = loginUri;
			general.APP_URI = string.Empty;
			general.EXTERNAL_ASSET_URI = string.Empty;
			general.PAYMENT_URI = string.Empty;
		}

		string UriReplace(string uri)
		{
			if (!string.IsNullOrEmpty(uri) && general.isHttps && 0 <= uri.IndexOf("http://"))
			{
				return uri.Replace("http://", "https://");
			}
			return uri;
		}

		public void SetupUri(string appUri = null, string externalAssetUri = null)
		{
			appUri = UriReplace(appUri);
			externalAssetUri = UriReplace(externalAssetUri);

			if (!string.IsNullOrEmpty(appUri)) { general.APP_URI = appUri; }
			else { general.APP_URI = UriReplace(general.APP_URI); }
			if (!string.IsNullOrEmpty(externalAssetUri)) { general.EXTERNAL_ASSET_URI = externalAssetUri; }
			if (string.IsNullOrEmpty(general.EXTERNAL_ASSET_URI)) { general.EXTERNAL_ASSET_URI = UriReplace(general.APP_URI); }
			if (string.IsNullOrEmpty(general.PAYMENT_URI)) { general.PAYMENT_URI = UriReplace(general.LOGIN_URI); }
		}

		public void SetupAppStoreUri(string uri)
		{
			uri = UriReplace(uri);
			general.APPSTORE_URI = uri;
		}

		public void SetupTorvatraLinkable(bool linkable)
		{
			general.TORVATRA_LINKABLE = linkable;
		}

		public void SetupPaymentUri(string uri)
		{
			uri = UriReplace(uri);
			general.PAYMENT_URI = uri;
		}

		#endregion
	}
}
