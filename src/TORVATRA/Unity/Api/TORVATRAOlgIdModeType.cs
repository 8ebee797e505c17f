/*
 * OlgId mode choice: service at 0 or sandbox at 1.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOlgIdModeType
	{
		TORVATRAOlgIdModeTypeService,
		TORVATRAOlgIdModeTypeSandbox
	}
}
