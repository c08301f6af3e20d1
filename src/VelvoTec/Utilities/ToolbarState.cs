using System;
using System.Collections.Generic;
using System.IO;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// Static state class to share current profile info between toolbar and main window
    /// </summary>
    public static class ToolbarState
    {
        /// <summary>
        /// Current active profile number (1-5)
        /// </summary>
        public static int CurrentProfile
        {
            get => _currentProfile;
            set
            {
                // No event is raised here. Subscribers only hear about a change through
                // NotifyProfileChanged.
                if (_currentProfile != value)
                {
                    _currentProfile = value;
                }
            }
        }

        /// <summary>
        /// Whether using Team profile (true) or Local profile (false)
        /// </summary>
        public static bool UseTeamProfile
        {
            get => _useTeamProfile;
            set
            {
                if (_useTeamProfile != value)
                {
                    _useTeamProfile = value;
                }
            }
        }

        /// <summary>
        /// Event fired when profile changes
        /// </summary>
        public static event Action<int, bool> ProfileChanged;

        /// <summary>
        /// Event fired when a profile name is changed (renamed)
        /// </summary>
        public static event Action ProfileNamesChanged;

        /// <summary>
        /// Ensures VelvoTec settings are initialized (reads UseTeamProfile from settings)
        /// </summary>
        public static void EnsureInitialized()
        {
            if (_isInitialized) return;
            // The flag is set before reading, so a failed read is never retried. UseTeamProfile
            // then keeps its default of false.
            _isInitialized = true;

            try
            {
                _useTeamProfile = SharedProfileStorage.IsUseTeamProfile(SharedProfileStorage.ToolName);
                // The session always starts on profile 1. The last active profile is not restored.
                _currentProfile = 1;
            }
            catch { }
        }

        /// <summary>
        /// Notifies subscribers that profile has changed
        /// </summary>
        public static void NotifyProfileChanged(int profileNumber, bool isTeam)
        {
            // The fields are assigned directly and the event fires even when nothing changed.
            _currentProfile = profileNumber;
            _useTeamProfile = isTeam;
            ProfileChanged?.Invoke(profileNumber, isTeam);
        }

        /// <summary>
        /// Notifies subscribers that profile names have been changed (renamed)
        /// </summary>
        public static void NotifyProfileNamesChanged()
        {
            ProfileNamesChanged?.Invoke();
        }

        /// <summary>
        /// Returns the current names of all 10 profiles (L1-L5 = Local/My, T1-T5 = Team)
        /// </summary>
        public static Dictionary<string, string> GetAllProfileDisplayNames()
        {
            var names = new Dictionary<string, string>();
            try
            {
                var localNames = LoadProfileNamesFromPath(SharedProfileStorage.GetSharedProfilesPath());
                for (int i = 1; i <= 5; i++)
                {
                    // Keys L1 to L5 map to local names and T1 to T5 map to team names. Any missing
                    // entry falls back to "Profile N" or "Team N", so the result always holds all
                    // ten keys.
                    names[$"L{i}"] = localNames.TryGetValue(i, out string ln) ? ln : $"Profile {i}";
                }

                string teamPath = SharedProfileStorage.GetTeamProfilesPath();
                // With no team folder configured or reachable, the team slots show their default
                // names.
                if (!string.IsNullOrEmpty(teamPath) && Directory.Exists(teamPath))
                {
                    var teamNames = LoadProfileNamesFromPath(teamPath);
                    for (int i = 1; i <= 5; i++)
                    {
                        names[$"T{i}"] = teamNames.TryGetValue(i, out string tn) ? tn : $"Team {i}";
                    }
                }
                else
                {
                    for (int i = 1; i <= 5; i++)
                        names[$"T{i}"] = $"Team {i}";
                }
            }
            catch
            {
                // If an exception occurs partway through, names already loaded are kept and only
                // the missing keys are filled with defaults.
                for (int i = 1; i <= 5; i++)
                {
                    if (!names.ContainsKey($"L{i}")) names[$"L{i}"] = $"Profile {i}";
                    if (!names.ContainsKey($"T{i}")) names[$"T{i}"] = $"Team {i}";
                }
            }
            return names;
        }

        private static Dictionary<int, string> LoadProfileNamesFromPath(string directoryPath)
        {
            var names = new Dictionary<int, string>();
            try
            {
                string namesFile = Path.Combine(directoryPath, "profileNames.json");
                if (File.Exists(namesFile))
                {
                    var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(namesFile));
                    for (int i = 1; i <= 5; i++)
                    {
                        var key = $"profile{i}";
                        // Only keys profile1 to profile5 are read. Any read or parse error yields
                        // an empty map, which leads to default names.
                        if (json[key] != null)
                            names[i] = json[key].ToString();
                    }
                }
            }
            catch { }
            return names;
        }

        private static int _currentProfile = 1;
        private static bool _useTeamProfile = false;
        private static bool _isInitialized = false;
    }
}
