/*
 * Base factory whose virtual Load does nothing and whose GetDefinition always returns null.
 */
using Brirezo.AS;

namespace Brirezo.Battle
{
	public class DomainFactory
	{
		public DomainFactory()
		{
		}

		public virtual void Load()
		{
		}

		public virtual MovieClass GetDefinition(string domainName, string linkageName)
		{
			return null;
		}
	}
}
