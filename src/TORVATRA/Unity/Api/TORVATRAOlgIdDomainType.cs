/*
 * Two OlgId domain types: general at 0 and adult at 1.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOlgIdDomainType
	{
		TORVATRAOlgIdDomainTypeGeneral,
		TORVATRAOlgIdDomainTypeAdult
	}
}
