/*
 * Md5hex hashes the bytes with MD5 and writes each of the 16 digest bytes as two lowercase hex
 * digits, a 32-character string. The string overload encodes the text as UTF-8 first.
 */
using System.Security.Cryptography;
using System.Text;

namespace Brirezo.Security
{
	public static class Hash
	{
		public static string Md5hex (byte[] bytes)
		{
			var md5 = MD5.Create ();
			var results = md5.ComputeHash (bytes);
			var strbuilder = new StringBuilder ();
			foreach (var b in results) {
				strbuilder.Append (b.ToString ("x2"));
			}
			return strbuilder.ToString ();
		}

		public static string Md5hex (string text)
		{
			return Md5hex (Encoding.UTF8.GetBytes (text));
		}
	}
}
