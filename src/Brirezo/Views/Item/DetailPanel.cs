/*
 * Base for item detail panels. UnsetItem clears a panel by passing null to the subclass's SetItem.
 */
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Item {
	public abstract class DetailPanel : MonoBehaviour {
		public abstract void SetItem(JsonDictionary item);

		public void UnsetItem() {
			SetItem(null);
		}
	}
}
