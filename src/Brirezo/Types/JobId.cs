/*
 * Job ids: NONE is 0 and FIGHTER is 101, and the following members count up to MAGICIAN at 108.
 */
namespace Brirezo.Types
{
	public enum JobId
	{
		NONE,
		FIGHTER = 101,
		RONIN,
		ARCHER,
		SOLDIER,
		WARRIOR,
		CLERIC,
		LOGUE,
		MAGICIAN
	}
}
