/*
 * An IProgress that reports finished from the start, with isDone true and progress at 1.
 */
using MimeTia;

namespace Brirezo.Services
{
	public class DummyProgress : IProgress
	{
		#region Constructor

		public DummyProgress()
		{
		}

		#endregion


		#region IProgress

		public bool isDone {
			get
			{
				return true;
			}
		}

		public float progress {
			get
			{
				return 1.0f;
			}
		}

		#endregion
	}
}
