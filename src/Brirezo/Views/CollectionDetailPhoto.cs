/*
 * Holds the lazy image loader for one photo frame of the detail page.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class CollectionDetailPhoto : MonoBehaviour
	{
		public ImageLazyLoader imageLoader;
	}
}
