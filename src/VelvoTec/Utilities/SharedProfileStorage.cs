/*
 * Resolves every path of the shared VelvoTec folder and reads and writes its JSON files. The root
 * is chosen anew on each call from the options given to SetGeneralOptions, so that call must come
 * first for an external root to take effect. settings.json under that root holds per-tool flags
 * and the team folder path, and the team folder in turn decides where team profile files are
 * found. Nothing is cached: each read parses the file again, and each write rewrites it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// The shared VelvoTec folder: Profiles\profileN.json, Profiles\profileNames.json and
    /// settings.json, and the team folder that settings.json names.
    /// </summary>
    public static class SharedProfileStorage
    {
        public const string ToolName = "SSMS";
        private const string TeamProfilesPathKey = "TeamProfilesPath";

        /// <summary>
        /// Stays null until SetGeneralOptions is called, which keeps every lookup on the default
        /// root.
        /// </summary>
        private static General _options;

        private static string DefaultRootPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelvoTec");

        public static void SetGeneralOptions(General options)
        {
            _options = options;
        }

        /// <summary>
        /// The external path of the options page is used only with a valid license and when it
        /// holds a VelvoTec subfolder.
        /// </summary>
        private static string GetSharedRootPath()
        {
            if (_options != null && _options.UseExternalPath && !string.IsNullOrEmpty(_options.VelvoTecPath)
                && LicenseChecker.IsLicenseValidCached())
            {
                string externalRoot = Path.Combine(_options.VelvoTecPath, "VelvoTec");
                // A missing subfolder is not created here; lookups fall back to the AppData folder
                // until it exists.
                if (Directory.Exists(externalRoot))
                {
                    return externalRoot;
                }
            }
            return DefaultRootPath;
        }

        public static string GetSharedProfilesPath()
        {
            return Path.Combine(GetSharedRootPath(), "Profiles");
        }

        public static string GetSharedSettingsPath()
        {
            return Path.Combine(GetSharedRootPath(), "settings.json");
        }

        public static string GetSharedLicensePath()
        {
            // Always under the default root, whatever external path is set.
            return Path.Combine(DefaultRootPath, "License");
        }

        public static string GetProfileFilePath(int profileNumber, bool team = false)
        {
            // For example, local profile 3 is Profiles\profile3.json under the shared root, while
            // team profile 3 is profile3.json directly in the team folder.
            return Path.Combine(team ? GetTeamProfilesPath() : GetSharedProfilesPath(), $"profile{profileNumber}.json");
        }

        public static bool IsUseTeamProfile(string toolName)
        {
            // Only the exact string "true" counts; a missing file, a missing key or any other
            // value gives false. With ToolName the key is "SSMSUseTeamProfile".
            return ReadSetting(toolName + "UseTeamProfile") == "true";
        }

        public static void SetUseTeamProfile(string toolName, bool useTeam)
        {
            WriteSetting(toolName + "UseTeamProfile", useTeam ? "true" : "false");
        }

        public static string GetTeamProfilesPath()
        {
            // Null when settings.json or its key is missing.
            return ReadSetting(TeamProfilesPathKey);
        }

        public static void SetTeamProfilesPath(string path)
        {
            WriteSetting(TeamProfilesPathKey, path);
        }

        /// <summary>
        /// A profile file as clean name to value, without its startList / endList markers; no file
        /// gives an empty result.
        /// </summary>
        public static Dictionary<string, string> ReadProfile(string filePath)
        {
            var settings = new Dictionary<string, string>();
            if (File.Exists(filePath))
            {
                foreach (JProperty property in JObject.Parse(File.ReadAllText(filePath)).Properties())
                {
                    if (property.Name != "startList" && property.Name != "endList")
                    {
                        // Every value comes back as its JSON text, so the string values that
                        // WriteProfile stores return unchanged.
                        settings[property.Name] = property.Value.ToString();
                    }
                }
            }
            return settings;
        }

        public static void WriteProfile(string filePath, Dictionary<string, string> settings)
        {
            // startList goes first and endList last, so the markers bracket the settings in the
            // file; ReadProfile skips both.
            var json = new JObject { ["startList"] = "true" };
            foreach (var setting in settings)
            {
                json[setting.Key] = setting.Value;
            }
            json["endList"] = "true";
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // Replaces the whole file, so only the keys in settings remain.
            File.WriteAllText(filePath, json.ToString(Formatting.Indented));
        }

        private static string ReadSetting(string key)
        {
            string path = GetSharedSettingsPath();
            // Parses the file on every call; a missing file or a missing key gives null.
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path))[key]?.ToString() : null;
        }

        private static void WriteSetting(string key, string value)
        {
            string path = GetSharedSettingsPath();
            // Read, change, write: the other keys already in settings.json are kept.
            JObject settings = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            settings[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, settings.ToString(Formatting.Indented));
        }
    }
}
