/*
 * Wraps a finished WWW: it records the error, and reads the Texture2D only on success. An
 * exception while reading becomes the error, and a non-null WWW is disposed.
 */
using Or.Net;
using UnityEngine;
using Or.Serialization;
using System;

namespace Brirezo.Net
{
	public class HttpImageResponse : Or.Net.HttpWebResponse
	{
		protected Texture2D m_texture;

		public HttpImageResponse (WWW www) : base(null)
		{
			if (null == www){
				return;
			}
			m_error = www.error;
			if( success )
			{
				try{
					m_texture = www.texture;
				}catch( Exception ex ){
					m_error = ex.Message;
				}
			}
			www.Dispose();
		}
		public Texture2D texture
		{
			get{
				return m_texture;
			}
		}
	}
}
