/*
 * Two SDK type choices: GAME at 0 and OLGID at 1.
 */
namespace Brirezo.Types
{
	public enum TorvatraSdkTypes
	{
		GAME,
		OLGID
	}
}
