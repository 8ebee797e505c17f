/*
 * Untyped exporter that writes any object to the given JsonWriter.
 */
namespace LitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
