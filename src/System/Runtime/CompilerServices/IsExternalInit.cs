/*
 * Declares the marker type that the C# compiler requires before init-only setters can be used on
 * older target frameworks.
 */
namespace System.Runtime.CompilerServices
{
    public class IsExternalInit
    {
    }
}
