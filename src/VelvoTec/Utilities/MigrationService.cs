using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// Handles automatic migration of profiles and settings from the VS extension
    /// (AppData-based storage) to the SSMS shared-profiles folder.
    /// 
    /// Steps executed on first SSMS launch:
    ///   1. Create Profiles\OldSSMS\
    ///   2. Back up existing VS profiles → OldSSMS\profileN.json
    ///   3. Copy VS profiles → Profiles\profileN.json (only if target doesn't exist)
    ///   4. Migrate profile names → Profiles\profileNames.json
    ///   5. Migrate license → license.cfg in the shared license folder
    ///   6. Flag migration as done → settings.json
    /// </summary>
    public static class MigrationService
    {
        /// <summary>
        /// The presence of this key with the string value "true" in settings.json is what stops the
        /// migration from running again. Any other value, including a JSON boolean true, counts as
        /// not migrated.
        /// </summary>
        private const string MigrationFlag = "SSMSSharedProfilesMigrated";
        private const string BackupFolderName = "OldSSMS";

        /// <summary>
        /// Message to show after migration (set by MigrateIfNeeded)
        /// </summary>
        public static string PendingMigrationMessage { get; set; }

        /// <summary>
        /// Entry point: checks if migration is needed and performs it.
        /// Must be called on UI thread (uses ThreadHelper.ThrowIfNotOnUIThread).
        /// </summary>
        /// <param name="idToName">Property ID → clean name mapping (for converting X-format to clean names)</param>
        /// <param name="nameToId">Clean name → ID mapping (reverse of idToName)</param>
        /// <param name="propertyTypes">Property name → type mapping for loading</param>
        public static void MigrateIfNeeded(
            Dictionary<string, string> idToName,
            Dictionary<string, string> nameToId,
            Dictionary<string, string> propertyTypes)
        {
            // This throws unless the caller is on the main thread. It is called outside the try
            // block, so the exception reaches the caller instead of only being logged.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(MigrateIfNeeded));

            try
            {
                // The check runs on every call. Once the profiles folder exists and the flag is
                // set, startup only pays for reading settings.json.
                if (!NeedsMigration())
                {
                    DebugLogger.Log("Migration: Not needed (all checks passed)");
                    return;
                }

                DebugLogger.Log("Migration: Starting SSMS shared profiles migration...");
                PerformMigration(idToName, nameToId, propertyTypes);
                DebugLogger.Log("Migration: Completed successfully");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so that a broken migration never stops the
                // add-in from loading. The flag may then be unset, and the next launch retries.
                DebugLogger.LogException("MigrationService.MigrateIfNeeded", ex);
            }
        }

        /// <summary>
        /// Checks if migration is needed:
        /// - Profiles directory doesn't exist yet, OR
        /// - settings.json doesn't have SSMSSharedProfilesMigrated = "true"
        /// </summary>
        private static bool NeedsMigration()
        {
            string profilesPath = SharedProfileStorage.GetSharedProfilesPath();
            string settingsPath = SharedProfileStorage.GetSharedSettingsPath();

            // A missing profiles folder forces migration even if settings.json already carries the
            // flag.
            if (!Directory.Exists(profilesPath))
            {
                DebugLogger.Log("Migration needed: Profiles directory doesn't exist");
                return true;
            }

            if (!File.Exists(settingsPath))
            {
                DebugLogger.Log("Migration needed: settings.json doesn't exist");
                return true;
            }

            // Check migration flag
            try
            {
                string json = File.ReadAllText(settingsPath);
                var jObj = JObject.Parse(json);
                string flagValue = jObj[MigrationFlag]?.ToString();
                // The comparison is ordinal and case-sensitive, so "True" or "TRUE" also trigger
                // migration.
                if (flagValue != "true")
                {
                    DebugLogger.Log($"Migration needed: {MigrationFlag} = {flagValue ?? "null"}");
                    return true;
                }
            }
            catch
            {
                // If settings.json is corrupt, try migration
                DebugLogger.Log("Migration needed: Error reading settings.json");
                // A settings.json that cannot be parsed re-runs the migration. SetMigrationFlag
                // then fails on the same parse, so the migration repeats on every launch until the
                // file is repaired.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the actual migration (6 steps)
        /// </summary>
        private static void PerformMigration(
            Dictionary<string, string> idToName,
            Dictionary<string, string> nameToId,
            Dictionary<string, string> propertyTypes)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(PerformMigration));

            string profilesPath = SharedProfileStorage.GetSharedProfilesPath();
            // This must be read before the folder is created below. It is true when the folder
            // already holds at least one profileN.json. It only chooses which message is shown.
            bool sharedProfilesExisted = Directory.Exists(profilesPath) && SharedProfilesExist(profilesPath);

            // Ensure profiles directory exists
            if (!Directory.Exists(profilesPath))
            {
                Directory.CreateDirectory(profilesPath);
                DebugLogger.Log($"Migration: Created profiles directory: {profilesPath}");
            }

            // Step 1: Create OldSSMS backup directory
            string backupPath = Path.Combine(profilesPath, BackupFolderName);
            if (!Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
                DebugLogger.Log($"Migration Step 1: Created backup directory: {backupPath}");
            }

            // Step 2 & 3: Backup and copy existing profiles
            MigrateProfiles(idToName, propertyTypes, profilesPath, backupPath);

            // Step 4: Migrate profileNames.json
            MigrateProfileNames(profilesPath);

            // Step 5: Migrate license
            MigrateLicense();

            // Step 6: Flag migration as complete
            SetMigrationFlag();

            // Set message for display after VelvoTec is fully initialized
            if (!sharedProfilesExisted)
            {
                PendingMigrationMessage = $"Your profiles have been migrated to:\n\n{profilesPath}\n\nA backup of your old profiles has been saved to:\n\n{backupPath}";
            }
            else
            {
                PendingMigrationMessage = $"Shared profiles already exist in:\n\n{profilesPath}\n\nA backup of your old SSMS profiles has been saved to:\n\n{backupPath}";
            }
        }

        /// <summary>
        /// Checks if any JSON profile files exist in the profiles directory
        /// </summary>
        private static bool SharedProfilesExist(string profilesPath)
        {
            // Profile numbers run from 1 to 5. This matches the loops in MigrateProfiles and
            // MigrateProfileNames.
            for (int i = 1; i <= 5; i++)
            {
                if (File.Exists(Path.Combine(profilesPath, $"profile{i}.json")))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Steps 2+3: For each profile (1-5):
        ///   - Load from VS VelvoTec location
        ///   - Save copy to OldSSMS/profileN.json (backup)
        ///   - Copy to SSMS Profiles/profileN.json (only if target doesn't exist)
        /// </summary>
        private static void MigrateProfiles(
            Dictionary<string, string> idToName,
            Dictionary<string, string> propertyTypes,
            string profilesPath,
            string backupPath)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(MigrateProfiles));

            for (int profileNumber = 1; profileNumber <= 5; profileNumber++)
            {
                try
                {
                    // Load from VS VelvoTec storage
                    Dictionary<string, object> settings = 
                        ProfileStorage.LoadProfile(profileNumber, propertyTypes);

                    // An empty or missing source profile produces no backup file and no shared
                    // file.
                    if (settings == null || settings.Count == 0)
                    {
                        DebugLogger.Log($"Migration Step 2: Profile {profileNumber} is empty – skipping");
                        continue;
                    }

                    // Convert settings to JSON using clean names (instead of X-ID format)
                    string jsonContent = ConvertToNameBasedJson(settings, idToName);

                    // Step 2: Save to OldSSMS backup folder
                    string backupFile = Path.Combine(backupPath, $"profile{profileNumber}.json");
                    // The backup is written on every migration run and overwrites an earlier
                    // backup of the same number.
                    File.WriteAllText(backupFile, jsonContent);
                    DebugLogger.Log($"Migration Step 2: Backed up profile {profileNumber} to {backupFile}");

                    // Step 3: Copy to shared profiles (don't overwrite existing)
                    string sharedFile = SharedProfileStorage.GetProfileFilePath(profileNumber);
                    // Existing shared profiles are never overwritten, so settings the team or user
                    // already edited there are kept.
                    if (!File.Exists(sharedFile))
                    {
                        File.WriteAllText(sharedFile, jsonContent);
                        DebugLogger.Log($"Migration Step 3: Copied profile {profileNumber} to shared: {sharedFile}");
                    }
                    else
                    {
                        DebugLogger.Log($"Migration Step 3: Shared profile {profileNumber} already exists – not overwriting");
                    }
                }
                catch (Exception ex)
                {
                    // A failure is caught per profile, so one unreadable profile does not stop the
                    // others from migrating.
                    DebugLogger.LogException($"MigrateProfiles profile {profileNumber}", ex);
                }
            }
        }

        /// <summary>
        /// Converts settings from internal X-ID format to JSON with clean names,
        /// using the idToName mapping.
        /// </summary>
        private static string ConvertToNameBasedJson(
            Dictionary<string, object> settings,
            Dictionary<string, string> idToName)
        {
            var sb = new StringBuilder();
            sb.AppendLine("{");
            sb.AppendLine("    \"startList\" : \"true\",");

            var lines = new List<string>();
            foreach (var kvp in settings)
            {
                // Keys are upper-cased before lookup, so idToName must be keyed in upper case.
                // Settings whose ID has no mapping are dropped silently.
                string key = kvp.Key.ToUpperInvariant();
                if (idToName.TryGetValue(key, out string cleanName))
                {
                    string val = kvp.Value?.ToString() ?? "";
                    // Names and values are written as escaped JSON strings.
                    lines.Add($"    {JsonConvert.ToString(cleanName)} : {JsonConvert.ToString(val)}");
                }
            }

            // Each line ends with a comma because the "endList" line follows.
            foreach (string line in lines)
            {
                sb.AppendLine(line + ",");
            }
            sb.AppendLine("    \"endList\" : \"true\"");
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Step 4: Merge profile names from both sources into profileNames.json in shared profiles.
        /// VS storage location: AppData\Local\VelvoTec\profile_names.json (flat format: {"1": "name", ...})
        /// SSMS target: Profiles\profileNames.json (indexed format: {"profile1": "name", ...})
        /// </summary>
        private static void MigrateProfileNames(string profilesPath)
        {
            try
            {
                string sharedNamesFile = Path.Combine(profilesPath, "profileNames.json");
                Dictionary<string, string> sharedNames = new Dictionary<string, string>();

                // Load existing shared names
                if (File.Exists(sharedNamesFile))
                {
                    sharedNames = JsonConvert.DeserializeObject<Dictionary<string, string>>(
                        File.ReadAllText(sharedNamesFile)) ?? new Dictionary<string, string>();
                }

                // Load VS profile names (flat: {"1": "name1", ...})
                string vsNamesFile = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "VelvoTec", "profile_names.json");

                if (File.Exists(vsNamesFile))
                {
                    var vsNames = JsonConvert.DeserializeObject<Dictionary<string, string>>(
                        File.ReadAllText(vsNamesFile));

                    if (vsNames != null)
                    {
                        foreach (var kvp in vsNames)
                        {
                            // Convert "1" → "profile1"
                            string profileKey = kvp.Key;
                            string indexedKey;
                            // This accepts both the flat form ("3" becomes "profile3") and keys
                            // that are already indexed. Any other key is skipped.
                            if (profileKey.StartsWith("profile"))
                                indexedKey = profileKey;
                            else if (int.TryParse(profileKey, out int num))
                                indexedKey = $"profile{num}";
                            else
                                continue;

                            // Don't overwrite existing shared names (unless they're still default)
                            bool isExistingDefault = !sharedNames.ContainsKey(indexedKey) ||
                                sharedNames[indexedKey] == $"Profile {indexedKey.Substring(7)}";
                            // Substring(7) removes "profile", so for "profile3" both checks
                            // compare against "Profile 3". A VS name only replaces a shared name
                            // that is missing or still the default, and only when the VS name is
                            // not itself the default.
                            bool isVsCustom = kvp.Value != $"Profile {indexedKey.Substring(7)}";

                            if (isExistingDefault && isVsCustom)
                            {
                                sharedNames[indexedKey] = kvp.Value;
                            }
                        }

                        DebugLogger.Log("Migration Step 4: Merged profile names from " + vsNamesFile);
                    }
                }

                // Ensure all 5 profiles have names
                for (int i = 1; i <= 5; i++)
                {
                    string key = $"profile{i}";
                    // Names that were already present are kept. Any of the five slots still
                    // missing gets the default "Profile N".
                    if (!sharedNames.ContainsKey(key))
                        sharedNames[key] = $"Profile {i}";
                }

                // Write to shared location
                string json = JsonConvert.SerializeObject(sharedNames, Formatting.Indented);
                File.WriteAllText(sharedNamesFile, json);
                DebugLogger.Log("Migration Step 4: Wrote profileNames.json");
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("MigrateProfileNames", ex);
            }
        }

        /// <summary>
        /// Step 5: Migrate license from AppData license.json to SSMS pipe-delimited license.cfg
        /// </summary>
        private static void MigrateLicense()
        {
            try
            {
                string sharedLicensePath = SharedProfileStorage.GetSharedLicensePath();
                string licCfgPath = Path.Combine(sharedLicensePath, "license.cfg");

                // An existing license.cfg always wins. The old license is only ever copied into an
                // empty slot.
                if (File.Exists(licCfgPath))
                {
                    DebugLogger.Log("Migration Step 5: license.cfg already exists – not overwriting");
                    return;
                }

                // Load from VS license location
                string vsLicensePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "VelvoTec", "license.json");

                if (!File.Exists(vsLicensePath))
                {
                    DebugLogger.Log("Migration Step 5: No old license.json found – skipping");
                    return;
                }

                JObject licData = JObject.Parse(File.ReadAllText(vsLicensePath));
                string name1 = licData["Name1"]?.ToString() ?? "";
                string name2 = licData["Name2"]?.ToString() ?? "";
                // A missing type defaults to a single-user licence. Missing text fields become
                // empty strings so the pipe layout keeps its fixed six slots.
                string licenseType = licData["LicenseType"]?.ToString() ?? "Single User License";
                string registrationKey = licData["RegistrationKey"]?.ToString() ?? "";
                bool lifetimeFreeUpgrades = licData["LifetimeFreeUpgrades"]?.Value<bool>() ?? false;
                string freeUpgradesEndDate = licData["FreeUpgradesEndDate"]?.ToString() ?? "";

                // Normalize: lifetime = empty date, anything else = keep date
                string endDate = lifetimeFreeUpgrades ? "" : freeUpgradesEndDate;

                // Only save if there's actual license data
                if (string.IsNullOrWhiteSpace(name1) && string.IsNullOrWhiteSpace(registrationKey))
                {
                    DebugLogger.Log("Migration Step 5: No license data to migrate");
                    return;
                }

                // Save as pipe-delimited (license.cfg format)
                string pipeData = $"{name1}|{name2}|{licenseType}|{registrationKey}|{endDate}|";
                if (!Directory.Exists(sharedLicensePath))
                    Directory.CreateDirectory(sharedLicensePath);

                File.WriteAllText(licCfgPath, pipeData);
                DebugLogger.Log($"Migration Step 5: Migrated license to {licCfgPath}");
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("MigrateLicense", ex);
            }
        }

        /// <summary>
        /// Step 6: Set flag in settings.json so migration won't run again
        /// </summary>
        private static void SetMigrationFlag()
        {
            try
            {
                string settingsPath = SharedProfileStorage.GetSharedSettingsPath();
                
                // Ensure directory exists
                string dir = Path.GetDirectoryName(settingsPath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                JObject jObj;
                if (File.Exists(settingsPath))
                {
                    // A corrupt settings.json throws here, and the flag is never set.
                    jObj = JObject.Parse(File.ReadAllText(settingsPath));
                }
                else
                {
                    jObj = new JObject();
                }

                // The value is stored as the string "true" because that is exactly what
                // NeedsMigration compares against.
                jObj[MigrationFlag] = "true";
                File.WriteAllText(settingsPath, jObj.ToString(Formatting.Indented));
                DebugLogger.Log($"Migration Step 6: Set {MigrationFlag} = true in {settingsPath}");
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("SetMigrationFlag", ex);
            }
        }
    }
}
