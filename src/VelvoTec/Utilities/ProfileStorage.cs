using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// The old Visual Studio storage in the local VelvoTec folder: profileN.json keyed by property ID.
    /// </summary>
    public static class ProfileStorage
    {
        internal static string LocalDataPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelvoTec");

        /// <summary>
        /// Values become bool or int where propertyTypes (keyed by upper-case ID) says so; no file
        /// gives an empty result.
        /// </summary>
        public static Dictionary<string, object> LoadProfile(int profileNumber, Dictionary<string, string> propertyTypes)
        {
            var settings = new Dictionary<string, object>();
            string path = Path.Combine(LocalDataPath, $"profile{profileNumber}.json");
            if (!File.Exists(path))
            {
                return settings;
            }
            foreach (JProperty property in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                propertyTypes.TryGetValue(property.Name.ToUpperInvariant(), out string type);
                string text = property.Value.ToString();
                if (type == "boolean" && bool.TryParse(text, out bool flag))
                {
                    settings[property.Name] = flag;
                }
                else if (type == "number" && int.TryParse(text, out int number))
                {
                    settings[property.Name] = number;
                }
                else
                {
                    settings[property.Name] = text;
                }
            }
            return settings;
        }
    }
}
