/*
 * Handler receiving a sender object and its TaskEventArgs.
 */
namespace TORVATRA.Unity
{
	public delegate void TaskEventHandler(object sender, TaskEventArgs eventArgs);
}
