/*
 * Reads a battle animation's settings from a JSON dictionary: key, loop and frames are required
 * and cast directly, while depend_breaking is optional and leaves dependbreaking at its default of
 * 0 when it is absent.
 */
using Brirezo.Core;

using Or.Serialization;

// 戦闘画面アニメーション情報
namespace Brirezo.Models {
	public class AnimationInfo : Model {
		// key      : アニメーションに対するキー
		// loop     : ループすることが可能なアニメーションか否か
		// frames   : タイムラインの数(デフォルトは30)
		public string                key          { get; private set; }
		public int                   loop         { get; private set; }
		public int                   frames       { get; private set; }
		public int                   dependbreaking { get; private set; }

		public AnimationInfo(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			key   = (string)raw["key"];
			loop  = (int)raw["loop"];
			frames = (int)raw["frames"];
			if (raw.ContainsKey("depend_breaking")) {
				dependbreaking = (int)raw["depend_breaking"];
			}
		}
	}
}
