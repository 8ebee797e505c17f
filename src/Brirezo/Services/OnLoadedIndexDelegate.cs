/*
 * Handler receiving a loaded index as a JsonDictionary.
 */
using Or.Serialization;
namespace Brirezo.Services
{
	public delegate void OnLoadedIndexDelegate(JsonDictionary index);
}
