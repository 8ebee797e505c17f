/*
 * Handler receiving only the path string of a loaded bundle.
 */
namespace Brirezo.Services
{
	public delegate void OnLoadedBundleDelegate(string bundlePath);
}
