/*
 * Read-only progress contract: a done flag plus a float progress value.
 */
using System;
namespace MimeTia
{
	public interface IProgress
	{
		bool isDone
		{
			get;
		}
		float progress
		{
			get;
		}
	}
}
