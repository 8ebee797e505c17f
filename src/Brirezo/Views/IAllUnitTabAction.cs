/*
 * Tab contract: it accepts a Card through SetCard and raises updated-card and removed-cards
 * events.
 */
using Brirezo.Models;
namespace Brirezo.Views
{
	public interface IAllUnitTabAction
	{
		event AllUnitAction.OnUpdatedCardDelegate UpdatedCardEvent;
		event AllUnitAction.OnRemovedCardsDelegate RemovedCardsEvent;
		void SetCard(Card card);
	}
}
