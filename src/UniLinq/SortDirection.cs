/*
 * Internal sort direction: ascending at 0, descending at 1.
 */
namespace UniLinq
{
	internal enum SortDirection
	{
		Ascending,
		Descending
	}
}
