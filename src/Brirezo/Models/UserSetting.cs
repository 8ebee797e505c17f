/*
 * Reads the same fields as User: a required user id and session id, plus an info access token left
 * null when its key is absent.
 */
using Or.Serialization;
using Brirezo.Core;
using Or.DI;

namespace Brirezo.Models {
    public class UserSetting : Model {

        public int userId { get; private set; }

        public string sessionId { get; private set; }

        public string infoAccessToken { get; private set; }

        public UserSetting(JsonDictionary raw) : base(raw) { }

        protected override void Initialize(JsonDictionary raw) {
            userId = (int)raw["user_id"];
            sessionId = (string)raw["session_id"];
            if (raw.ContainsKey("info_access_token"))
            {
                infoAccessToken = (string)raw["info_access_token"];
            }
        }

    }
}
