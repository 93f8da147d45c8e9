// Stand-in for the Toast plug-in's namespace. The game's files import it but use none of its types. A
// namespace exists in a compiled assembly only through a type in it, so it holds one internal, empty
// marker class.
namespace Toast
{
	internal static class ToastNamespace
	{
	}
}
