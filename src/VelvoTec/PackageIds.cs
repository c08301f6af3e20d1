/*
 * Collects the numeric command, group and menu IDs that commands pair with
 * PackageGuids.VelvoTecVSIX to identify menu items. Two separate sets exist: the toolbar set in
 * the 0x07xx–0x4xxx range and the older menu set with small values.
 */
namespace VelvoTec
{
    /// <summary>
    /// Helper class that exposes all command IDs used across VS Package.
    /// </summary>
    internal sealed class PackageIds
    {
        /// <summary>
        /// CheckLicenseCommand binds to this ID through its Command attribute.
        /// </summary>
        public const int CheckLicense = 0x0700;
        public const int ReportFeedback = 0x0800;
        public const int ToggleToolbar = 0x0900;
        /// <summary>
        /// IDs for the toolbar itself, its groups and its dropdown menus, as opposed to the
        /// clickable command IDs further down.
        /// </summary>
        public const int VelvoTecToolbar = 0x1000;
        public const int ToolbarFormatGroup = 0x1005;
        public const int ToolbarProfilesGroup = 0x1010;
        public const int ToolbarSettingsGroup = 0x1020;
        public const int ToolbarToolsGroup = 0x1025;
        public const int ToolbarProfilesMenu = 0x1100;
        public const int ToolbarToolsMenu = 0x1120;
        public const int ProfilesLocalGroup = 0x1200;
        public const int ProfilesTeamGroup = 0x1210;
        public const int TBToolsMenuGroup1 = 0x1400;
        public const int TBToolsMenuGroup2 = 0x1410;
        public const int TBToolsMenuGroup3 = 0x1420;
        /// <summary>
        /// The Format SQL and Show Settings buttons register under these IDs.
        /// </summary>
        public const int ToolbarFormatSQL = 0x1600;
        public const int ToolbarShowSettings = 0x1610;
        /// <summary>
        /// The local profile IDs must stay consecutive from ToolbarLocalProfile1.
        /// ToolbarProfileSelectCommands creates them as base + i and recovers the profile as ID −
        /// base + 1, so 0x2003 gives local profile 4.
        /// </summary>
        public const int ToolbarLocalProfile1 = 0x2000;
        public const int ToolbarLocalProfile2 = 0x2001;
        public const int ToolbarLocalProfile3 = 0x2002;
        public const int ToolbarLocalProfile4 = 0x2003;
        public const int ToolbarLocalProfile5 = 0x2004;
        /// <summary>
        /// The same consecutive rule applies to team profiles: 0x2012 − 0x2010 + 1 gives team
        /// profile 3.
        /// </summary>
        public const int ToolbarTeamProfile1 = 0x2010;
        public const int ToolbarTeamProfile2 = 0x2011;
        public const int ToolbarTeamProfile3 = 0x2012;
        public const int ToolbarTeamProfile4 = 0x2013;
        public const int ToolbarTeamProfile5 = 0x2014;
        /// <summary>
        /// ToolbarReportFeedback and ToolbarAbout are registered by ToolbarToolsMenuCommands.
        /// </summary>
        public const int ToolbarRegisterPro = 0x4000;
        public const int ToolbarReportFeedback = 0x4010;
        public const int ToolbarAbout = 0x4020;


        public const int MyMenuGroup = 0x0003;
        public const int SubMenuGroup = 0x0001;
        public const int SubMenu = 0x0002;
        public const int MyCommand0 = 0x100;
        /// <summary>
        /// MyCommand1 to MyCommand5 are bound to the five profile commands in MainMenu.cs, each
        /// stepping by 0x100.
        /// </summary>
        public const int MyCommand1 = 0x200;
        public const int MyCommand2 = 0x300;
        public const int MyCommand3 = 0x400;
        public const int MyCommand4 = 0x500;
        public const int MyCommand5 = 0x600;
    }
}
