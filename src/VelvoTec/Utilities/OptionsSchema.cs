using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using VelvoTec.ViewModels;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// The formatting options as the schema shipped inside the assembly describes them.
    /// </summary>
    public static class OptionsSchema
    {
        /// <summary>
        /// A new list on every call, so callers may change the Values.
        /// </summary>
        public static List<PropertyViewModel> Load()
        {
            using (Stream stream = typeof(OptionsSchema).Assembly.GetManifestResourceStream("VelvoTec.options.schema.json"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<PropertyViewModel>>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// The profile's value of the option, or the option's default where it is missing or invalid.
        /// </summary>
        public static string ValueOrDefault(PropertyViewModel property, IDictionary<string, string> settings)
        {
            settings.TryGetValue(property.Name, out string value);
            return IsValid(property, value) ? value : (string)property.DefaultValue;
        }

        public static bool IsValid(PropertyViewModel property, string value)
        {
            if (value == null)
            {
                return false;
            }
            switch (property.Type)
            {
                case "boolean":
                    return bool.TryParse(value, out _);
                case "number":
                    return int.TryParse(value, out int number)
                        && number >= (property.Minimum ?? int.MinValue) && number <= (property.Maximum ?? int.MaxValue);
                case "enum":
                    return Array.IndexOf(property.EnumValues, value) >= 0;
                default:
                    return value.Length >= (property.MinLength ?? 0) && value.Length <= (property.MaxLength ?? int.MaxValue);
            }
        }
    }
}
