/*
 * Abstract IProgress base that leaves isDone and progress to subclasses such as LoadRequest.
 */
using MimeTia;

namespace Brirezo.Services
{
	public abstract class LoadProgress : IProgress
	{
		#region Constructor

		protected LoadProgress()
		{
		}

		#endregion


		#region IProgress

		public abstract bool isDone { get; }

		public abstract float progress { get; }

		#endregion
	}
}
