// Stand-in for JsonFx's JsonFx.Json namespace. The game's files import it but use none of its types (no
// JsonReader or JsonWriter call). A namespace exists in a compiled assembly only through a type in it,
// so it holds one internal, empty marker class.
namespace JsonFx.Json
{
	internal static class JsonFxNamespace
	{
	}
}
