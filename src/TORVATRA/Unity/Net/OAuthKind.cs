/*
 * OAuth kinds: None at zero, then TwoLegged and ThreeLegged.
 */
namespace TORVATRA.Unity.Net
{
	public enum OAuthKind
	{
		None,
		TwoLegged,
		ThreeLegged
	}
}
