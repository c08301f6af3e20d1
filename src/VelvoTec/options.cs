using System.ComponentModel;
using System.Runtime.InteropServices;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;

namespace VelvoTec
{
    /// <summary>
    /// The options page is nested in this class so the toolkit can register GeneralOptions as a
    /// COM-visible dialog page bound to General.
    /// </summary>
    internal class OptionsProvider
    {
        // Nested class: this makes it a child of the OptionsProvider
        [ComVisible(true)]
        public class GeneralOptions : BaseOptionPage<General> { }
    }

    /// <summary>
    /// Settings are stored through BaseOptionModel; the number prefixes in DisplayName fix the
    /// order in which the property grid lists them.
    /// </summary>
    public class General : BaseOptionModel<General>
    {
        [Category("General")]
        [DisplayName("1: Use External Path for Formatting Profiles")]
        [Description("Enable this to use an external path for formatting profiles. This is a Pro feature and requires a valid license.")]
        [DefaultValue(false)]
        public bool UseExternalPath { get; set; } = false;

        /// <summary>
        /// Empty by default; this class does not check the rules in the description, such as the
        /// existence of the folder or its 'VelvoTec' subfolder.
        /// </summary>
        [Category("General")]
        [DisplayName("2: Path to VelvoTec Formatting Profiles")]
        [Description("Get the Path in Profile Manager Menu \"Settings > Visual Studio/SSMS Settings\". The path must exist and contain a 'VelvoTec' subfolder.")]
        [DefaultValue("")]
        public string VelvoTecPath { get; set; } = string.Empty;
    }
}
