/*
 * Empty view type that TestBattleAction is bound to.
 */
using Brirezo.Core;

namespace Brirezo.Views
{	
	public class TestBattleView : Brirezo.Core.View
	{
		public TestBattleView () { }
	}
}
