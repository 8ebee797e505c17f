/*
 * OlgId progress stages run from none through check profile, register profile and check validity.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOlgProgressType
	{
		TORVATRAOlgIdProgressTypeNone,
		TORVATRAOlgIdProgressTypeCheckProfile,
		TORVATRAOlgIdProgressTypeRegisterProfile,
		TORVATRAOlgIdProgressTypeCheckValidity
	}
}
