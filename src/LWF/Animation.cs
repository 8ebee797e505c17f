/*
 * Animation codes run from END at 0 to CALL at 9, plus the negative instance targets -1 and -2.
 */
namespace LWF
{
	internal enum Animation
	{
		END,
		PLAY,
		STOP,
		NEXTFRAME,
		PREVFRAME,
		GOTOFRAME,
		GOTOLABEL,
		SETTARGET,
		EVENT,
		CALL,
		INSTANCE_TARGET_ROOT = -1,
		INSTANCE_TARGET_PARENT = -2
	}
}
