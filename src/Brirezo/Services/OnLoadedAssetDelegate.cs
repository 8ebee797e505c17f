/*
 * Generic handler receiving an asset path and the loaded asset typed as T.
 */
namespace Brirezo.Services
{
	public delegate void OnLoadedAssetDelegate<T>(string assetPath, T asset);
}
