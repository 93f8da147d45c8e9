// Stand-in for Prime31's P31RestKit and P31.Json namespaces. The game's files import both but use none of
// their types (no Prime31 type is named anywhere in the game). A namespace exists in a compiled assembly
// only through a type in it, so each holds one internal, empty marker class.
namespace P31RestKit
{
	internal static class P31RestKitNamespace
	{
	}
}

namespace P31.Json
{
	internal static class P31JsonNamespace
	{
	}
}
