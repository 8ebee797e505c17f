/*
 * Open auth domain choice: general at 0 or adult at 1.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOpenAuthDomainType
	{
		TORVATRAOpenAuthDomainTypeGeneral,
		TORVATRAOpenAuthDomainTypeAdult
	}
}
