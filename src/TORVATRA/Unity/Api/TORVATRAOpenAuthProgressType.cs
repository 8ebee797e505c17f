/*
 * Open auth progress steps numbered 0 to 4: none, permission code, access token, token exchange
 * and refresh token.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOpenAuthProgressType
	{
		TORVATRAOpenAuthProgressTypeNone,
		TORVATRAOpenAuthProgressTypeGetPermissionCode,
		TORVATRAOpenAuthProgressTypeGetAccessToken,
		TORVATRAOpenAuthProgressTypeGetAccessTokenExchange,
		TORVATRAOpenAuthProgressTypeGetRefreshToken
	}
}
