/*
 * Finishes as soon as it is built when its frame count is zero.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	/// <summary>
	/// アクションの後のウェイト
	/// </summary>
	public class CommandWait : Command {
		public CommandWait(JsonDictionary raw) : base(raw) {
			if (m_frameMax == 0) {
				Finish();
			}
		}
	}
}
