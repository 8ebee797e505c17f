/*
 * Names the environment strings passed to the native plugin; Production is the default.
 */
namespace TORVATRA.Unity.OlgId
{
    internal static class Environment
    {
        public static readonly string Production = "prod";
        public static readonly string Staging = "stg";
        public static readonly string Develop = "dev";
    }
}
