using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System;
namespace Brirezo.Security
{
	public static class CryptAes
	{
		// AESオブジェクトの生成
		private static AesManaged CreateAes (string password, string version)
		{
			var aes = new AesManaged ();

			var md5 = MD5.Create ();
			var part1 = md5.ComputeHash (Encoding.UTF8.GetBytes (password));
			var part2 = md5.ComputeHash (Encoding.UTF8.GetBytes (version));
			var basePass = md5.ComputeHash (part1.Concat (part2).ToArray ());

			aes.KeySize = 128;
			aes.Key = basePass;
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.PKCS7;
			return aes;
		}

		// 暗号化
		public static byte[] Encrypt (string text, string password, string version)
		{
			// AESオブジェクトの生成
			var aes = CreateAes (password, version);

			var src = Encoding.UTF8.GetBytes (text);
			byte[] enc = null;
			// 暗号化
			using (var enc64 = aes.CreateEncryptor ()) {
				try {
					enc = enc64.TransformFinalBlock (src, 0, src.Length);
				} catch (Exception ex) {
					LogPrint(ex.ToString());
				}
			}
			return enc;
		}

		// バージョンに依存しない暗号化 (端末に保存するデータ用)
		public static byte[] Encrypt (string text, string password)
		{
			return Encrypt (text, password, string.Empty);
		}

		// バージョンに依存しない複合化
		public static string Decrypt (byte[] bytes, string password)
		{
			return Decrypt (bytes, password, string.Empty);
		}

		// 複合化
		public static string Decrypt (byte[] bytes, string password, string version)
		{
			// AESオブジェクトの生成
			var aes = CreateAes (password, version);

			string dec = null;
			// 複合化
			using (var dec64 = aes.CreateDecryptor ()) {
				try {
					var dest = dec64.TransformFinalBlock (bytes, 0, bytes.Length);
					dec = Encoding.UTF8.GetString (dest);
				} catch (Exception) {
					return null;
				}
			}
			return dec;
		}
		static void LogPrint(string message){
#if DEBUG
			UnityEngine.Debug.Log ( "\nBrirezo->Security->CryptAes==" + message + "\n");
#endif
		}
	}
}
