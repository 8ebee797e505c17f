/*
 * SDK environment choice: sandbox at 0 or production at 1.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
}
