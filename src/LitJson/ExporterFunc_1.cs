/*
 * Typed exporter that writes a T value to the given JsonWriter.
 */
namespace LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
