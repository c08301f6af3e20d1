/*
 * Name, description and version constants that the package's InstalledProductRegistration
 * attribute uses.
 */
namespace VelvoTec
{
    internal sealed class Vsix
    {
        public const string Name = "VelvoTec";
        public const string Description = "VelvoTec SQL Formatter Extension";
        public const string Version = "26.4.7";
    }
}
