using System.Collections.Generic;
using VelvoTec.Utilities;
using VelvoTec.ViewModels;

namespace com.velvotec.api
{
    /// <summary>
    /// The formatting options of one profile. A missing or invalid value takes the default of the
    /// options schema.
    /// </summary>
    public class OptionsApi
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <param name="settings">clean option name to value, as in a shared profile file</param>
        public OptionsApi(IDictionary<string, string> settings)
        {
            foreach (PropertyViewModel property in OptionsSchema.Load())
            {
                values[property.Name] = OptionsSchema.ValueOrDefault(property, settings);
            }
        }

        /// <summary>
        /// upper, lower or unchanged
        /// </summary>
        public string getKeywordCase()
        {
            return values["keywordCase"];
        }

        public int getIndentSize()
        {
            return int.Parse(values["indentSize"]);
        }

        public bool isCommaBefore()
        {
            return values["commaPosition"] == "before";
        }

        public bool isBreakBeforeAndOr()
        {
            return bool.Parse(values["breakBeforeAndOr"]);
        }

        public bool isSpaceAroundOperators()
        {
            return bool.Parse(values["spaceAroundOperators"]);
        }
    }
}
