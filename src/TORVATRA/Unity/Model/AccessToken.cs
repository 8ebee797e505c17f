/*
 * Serializable data holders for access token fields, error descriptions and session identifiers.
 */
using System;

namespace TORVATRA.Unity.Model {

    [Serializable()]
    public class AccessToken {
        public string accessToken;
        public string refreshToken;
        public int expiresIn;
        public string idToken;
        public string scope;
        public string iss;
        public string userId;
        public string aud;
        public int exp;
        public int iat;
        private string _nonce;
        /// <summary>
        /// Write-only property, and a null value is ignored, so an earlier nonce is never cleared
        /// by a later null.
        /// </summary>
        public string nonce { set {if (value !=  null) { _nonce = value; } } }
    }

    [Serializable()]
    public class TorvatraError {
        public string errorUserDescription;
        public string errorSystemDescription;
    }

    [Serializable()]
    public class SessionInfo {
        public string uniqueId;
        public string secureId;
    }

}
