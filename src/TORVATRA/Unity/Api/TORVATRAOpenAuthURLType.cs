/*
 * URL target choice: production at 0, then staging and develop.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRAOpenAuthURLType
	{
		TORVATRAOpenAuthURLTypeProduction,
		TORVATRAOpenAuthURLTypeStaging,
		TORVATRAOpenAuthURLTypeDevelop
	}
}
