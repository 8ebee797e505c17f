/*
 * Three age requirement values, with NONE as the zero default.
 */
namespace Brirezo.Types
{
	public enum AgeRequirements
	{
		NONE,
		EVERYONE,
		LIMITED
	}
}
