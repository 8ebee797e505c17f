/*
 * Five internal condition states, InArray through Value, used by the library's JSON handling.
 */
namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
