/*
 * Holds the command-set GUID twice: as a string for attribute use and as a Guid for building
 * CommandIDs.
 */
using System;

namespace VelvoTec
{
    internal sealed class PackageGuids
    {
        public const string VelvoTecVSIXString = "9ce15ece-1472-4492-91c1-9aebac4af7eb";
        public static Guid VelvoTecVSIX = new Guid(VelvoTecVSIXString);
    }
}
