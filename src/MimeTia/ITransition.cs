/*
 * Transition hooks for adding and removing, each returned as a coroutine enumerator.
 */
using System.Collections;
namespace MimeTia
{
	public interface ITransition
	{
		IEnumerator OnTransitionAdd();
		IEnumerator OnTransitionRemove();
	}
}
