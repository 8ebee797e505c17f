/*
 * Element exposing a settable sorting order and sorting layer name.
 */
namespace Or.Display
{
	public interface ISortingElement
	{
		int sortingOrder
		{
			get;
			set;
		}
		string sortingLayerName
		{
			get;
			set;
		}
	}
}
