/*
 * Sequence of TElement values that also exposes the TKey they were grouped under.
 */
using System.Collections;
using System.Collections.Generic;
namespace UniLinq
{
	public interface IGrouping<TKey, TElement> : IEnumerable, IEnumerable<TElement>
	{
		TKey Key
		{
			get;
		}
	}
}
