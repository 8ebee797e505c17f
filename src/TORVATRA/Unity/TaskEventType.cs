/*
 * Event types numbered 257 to 260: success, failure, progress, cancel.
 */
using System;
namespace TORVATRA.Unity
{
	public enum TaskEventType
	{
		Success = 257,
		Failure,
		Progress,
		Cancel
	}
}
