// Part of the stand-in for the game's servers: the asset index as the client reads it, an entry per
// bundle path, AES-128-ECB (PKCS7) encrypted under MD5(MD5(password) + MD5(client version)).
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Brirezo.ServerStandIn
{
    public static class AssetIndex
    {
        /// <summary>The index entry for a bundle path: a file name and hash made from the path, one
        /// part (order 0), no dependencies, and the view name for a "Views/..." bundle.</summary>
        public static JsonObject Entry(string path)
        {
            return new JsonObject
            {
                ["path"] = path,
                ["name"] = path.ToLowerInvariant().Replace('/', '_') + ".unity3d",
                ["hash"] = Md5Hex(Encoding.UTF8.GetBytes(path)),
                ["order"] = 0,
                ["deps"] = new JsonArray(),
                ["view"] = path.StartsWith("Views/") ? path.Substring("Views/".Length) : string.Empty,
            };
        }

        public static byte[] Encrypt(string text, string password, string version)
        {
            using (var aes = Create(password, version))
                return aes.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7);
        }

        static Aes Create(string password, string version)
        {
            byte[] part1 = MD5.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty));
            byte[] part2 = MD5.HashData(Encoding.UTF8.GetBytes(version ?? string.Empty));
            var aes = Aes.Create();
            aes.Key = MD5.HashData(part1.Concat(part2).ToArray());
            return aes;
        }

        static string Md5Hex(byte[] bytes)
        {
            return string.Concat(MD5.HashData(bytes).Select(b => b.ToString("x2")));
        }
    }
}
