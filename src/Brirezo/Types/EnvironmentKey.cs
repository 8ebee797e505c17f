/*
 * Holds the environment key string constant for production.
 */
using System.Runtime.CompilerServices;
namespace Brirezo.Types
{
	public static class EnvironmentKey
	{
		public const string PRODUCTION = "production";
	}
}
