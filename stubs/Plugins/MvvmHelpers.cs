// Stand-in for MvvmHelpers (not needed beyond its name): the app names the namespace in a using directive and uses none of its types.
namespace MvvmHelpers
{
    internal static class NamespaceMarker { }
}
