/*
 * Marker type that lets C# init accessors and records build on older target frameworks.
 */
namespace System.Runtime.CompilerServices
{
internal class IsExternalInit
    {
    }
}
