/*
 * Builds asset URIs by joining the given path onto the internal or external asset base held in
 * ConfigService's general settings.
 */
using Brirezo.Services;

namespace Brirezo.Helpers {
	public static class URIHelper {
		public static string GetInternalAssetURI(string path) {
			return PathHelper.Combine( ConfigService.instance.general.INTERNAL_ASSET_URI, path );
		}
		
		public static string GetExternalAssetURI(string path) {
			return PathHelper.Combine( ConfigService.instance.general.EXTERNAL_ASSET_URI, path );
		}
	}
}
