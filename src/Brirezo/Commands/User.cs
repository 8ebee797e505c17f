/*
 * Builds the user profile RPC commands for settings, the guest name and nickname checks; each is
 * named "User." followed by the snake_case method name.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Commands
{
    /// <summary>
    /// ユーザー.
    /// </summary>
    public class User : Command
    {
		/// <summary>
		/// プレイヤー情報の設定.
		/// </summary>
		public static RpcCommand SetUserSettings(string userSettings)
        {
			// userSettings goes out as one string argument, and any structure inside it is up to
			// the caller.
			return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { userSettings});
        }

        /// <summary>
        /// 情報登録.
        /// </summary>
        public static RpcCommand SetGuestName(string guestName, string textId)
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { guestName, textId });
        }

        /// <summary>
        /// ゲスト名.
        /// </summary>
        public static RpcCommand CheckAvailableNickname(string nickname, string textId)
        {
            // Uses the same two-argument shape as SetGuestName, sent to
            // "User.check_available_nickname".
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { nickname, textId });
        }
    }
}
