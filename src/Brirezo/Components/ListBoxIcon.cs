/*
 * Base for icons shown in a ListBox, holding their button and image.
 */
namespace Brirezo.Components
{
	using UnityEngine;
	using UnityEngine.UI;
	using Or.Serialization;

	public class ListBoxIcon : MonoBehaviour
	{
		public Button button;
		public Image image;

		public virtual void Initialize(JsonObject json)
		{
		}
	}
}
