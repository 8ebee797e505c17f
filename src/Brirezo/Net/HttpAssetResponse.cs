/*
 * Wraps a finished WWW: it records the error, and reads the AssetBundle only on success. An
 * exception while reading becomes the error, and a non-null WWW is disposed.
 */
using Or.Net;
using UnityEngine;
using Or.Serialization;
using System;

namespace Brirezo.Net
{
	public class HttpAssetResponse : Or.Net.HttpWebResponse
	{
		protected AssetBundle m_bundle;

		public HttpAssetResponse (WWW www) : base(null)
		{
			if (null == www){
				return;
			}
			m_error = www.error;
			if( success )
			{
				try{
					m_bundle = www.assetBundle;
				}catch( Exception ex ){
					m_error = ex.Message;
				}
			}
			www.Dispose();
		}
		public AssetBundle assetBundle
		{
			get{
				return m_bundle;
			}
		}
	}
}
