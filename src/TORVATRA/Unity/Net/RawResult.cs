/*
 * An integer status code with the body kept as raw bytes.
 */
namespace TORVATRA.Unity.Net
{
	public struct RawResult
	{
		public int StatusCode;
		public byte[] Body;
	}
}
