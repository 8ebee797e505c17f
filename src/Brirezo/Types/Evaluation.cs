/*
 * Evaluation categories, with NONE as the zero default value.
 */
namespace Brirezo.Types
{
	public enum Evaluation
	{
		NONE,
		GACHA,
		QUEST,
		PRODUCT
	}
}
