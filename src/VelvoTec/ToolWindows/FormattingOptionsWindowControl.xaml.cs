/*
 * Builds one editor for every option from OptionsSchema, fills the editors from the profile file
 * that ToolbarState selects, and writes them back on Save. Each PropertyViewModel is the only link
 * between its editor and the file: LoadProfile sets Value, the editor changes it, and
 * btnSave_Click serialises all values at once. Initialize must run before anything else, because
 * it creates _properties and subscribes to profile switches. Renaming a profile and choosing the
 * team folder both write to disk and then notify ToolbarState, so other views pick up the new
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelvoTec.Utilities;
using VelvoTec.ViewModels;

namespace VelvoTec.ToolWindows
{
    /// <summary>
    /// Shows and edits the options of the current profile (ToolbarState), local or team.
    /// </summary>
    public partial class FormattingOptionsWindowControl : UserControl
    {
        /// <summary>
        /// Created once in Initialize. LoadProfile and btnSave_Click both walk this list, so a key
        /// in the profile file that has no entry here is dropped when the profile is saved.
        /// </summary>
        private List<PropertyViewModel> _properties;

        /// <summary>
        /// Stays null until the first Initialize call.
        /// </summary>
        public static FormattingOptionsWindowControl CurrentInstance { get; private set; }

        public FormattingOptionsWindowControl()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            CurrentInstance = this;
            ToolbarState.EnsureInitialized();
            _properties = OptionsSchema.Load();
            // GroupBy keeps the groups in the order in which their first option appears in the
            // schema, while the options inside a group are sorted by Order.
            foreach (var group in _properties.GroupBy(p => p.GroupTitle))
            {
                var panel = new StackPanel();
                foreach (PropertyViewModel property in group.OrderBy(p => p.Order))
                {
                    panel.Children.Add(new TextBlock { Text = property.Description, ToolTip = property.Name, Margin = new Thickness(0, 4, 0, 2) });
                    panel.Children.Add(CreateEditor(property));
                }
                pnlProperties.Children.Add(new GroupBox { Header = group.Key, Content = panel, Margin = new Thickness(0, 0, 0, 8) });
            }
            txtTeamFolder.Text = SharedProfileStorage.GetTeamProfilesPath() ?? "";
            LoadProfile();
            // Subscribed after the first load. Any later switch of profile or mode reloads every
            // Value, which overwrites edits that were not saved.
            ToolbarState.ProfileChanged += (number, isTeam) => LoadProfile();
        }

        private static FrameworkElement CreateEditor(PropertyViewModel property)
        {
            // The CheckBox and the ComboBox share this two-way binding on Value; the TextBox case
            // ignores it and syncs by hand.
            var binding = new Binding(nameof(PropertyViewModel.Value)) { Source = property, Mode = BindingMode.TwoWay };
            switch (property.Type)
            {
                case "boolean":
                    var check = new CheckBox { Content = property.Name };
                    check.SetBinding(ToggleButton.IsCheckedProperty, binding);
                    return check;
                case "enum":
                    // Each item carries the raw enum value in Tag, and SelectedValuePath makes the
                    // binding read and write that value. The item shows its description, or the
                    // raw value when EnumDescriptions is null.
                    var combo = new ComboBox { SelectedValuePath = "Tag" };
                    for (int i = 0; i < property.EnumValues.Length; i++)
                    {
                        combo.Items.Add(new ComboBoxItem { Tag = property.EnumValues[i], Content = property.EnumDescriptions?[i] ?? property.EnumValues[i] });
                    }
                    combo.SetBinding(Selector.SelectedValueProperty, binding);
                    return combo;
                default:
                    // number and string: a value outside Minimum / Maximum or MinLength / MaxLength is not taken
                    var box = new TextBox();
                    // Any PropertyChanged on the view model, whichever property it names, copies
                    // Value into the box; this is how the values set by LoadProfile reach the box.
                    property.PropertyChanged += (s, e) => box.Text = (string)property.Value;
                    // Typed text reaches Value only when the box loses focus. Valid text is
                    // committed, and invalid text is replaced by the last committed Value.
                    box.LostFocus += (s, e) =>
                    {
                        if (OptionsSchema.IsValid(property, box.Text))
                            property.Value = box.Text;
                        else
                            box.Text = (string)property.Value;
                    };
                    return box;
            }
        }

        private static string CurrentProfilePath()
        {
            return SharedProfileStorage.GetProfileFilePath(ToolbarState.CurrentProfile, ToolbarState.UseTeamProfile);
        }

        private void LoadProfile()
        {
            try
            {
                var settings = SharedProfileStorage.ReadProfile(CurrentProfilePath());
                foreach (PropertyViewModel property in _properties)
                {
                    string value = OptionsSchema.ValueOrDefault(property, settings);
                    // Booleans become bool so the CheckBox binding gets a real value; bool.Parse
                    // accepts "true" or "True" in any case and throws on other text, which ends
                    // the load in the catch below.
                    property.Value = property.Type == "boolean" ? (object)bool.Parse(value) : value;
                }
                string mode = ToolbarState.UseTeamProfile ? "Team" : "Local";
                txtProfile.Text = $"{mode} profile {ToolbarState.CurrentProfile}";
                // The key is the first letter of the mode plus the profile number, so team profile
                // 3 is looked up as "T3" and local profile 3 as "L3".
                txtProfileName.Text = ToolbarState.GetAllProfileDisplayNames()[mode.Substring(0, 1) + ToolbarState.CurrentProfile];
            }
            catch (Exception ex)
            {
                // A failed load is only logged. Properties already set in the loop keep their new
                // values, and the rest keep their old ones.
                DebugLogger.LogException("FormattingOptionsWindowControl.LoadProfile", ex);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rewrites the whole profile from the current values: booleans as lowercase "true"
                // / "false", everything else as the string the editor holds.
                SharedProfileStorage.WriteProfile(CurrentProfilePath(), _properties.ToDictionary(
                    p => p.Name, p => p.Value is bool flag ? (flag ? "true" : "false") : (string)p.Value));
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("FormattingOptionsWindowControl.Save", ex);
                MessageBox.Show($"Error saving the profile:\n{ex.Message}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The names file sits beside the current profile file, so in team mode the new
                // name goes into the team folder.
                string folder = Path.GetDirectoryName(CurrentProfilePath());
                string namesFile = Path.Combine(folder, "profileNames.json");
                JObject names = File.Exists(namesFile) ? JObject.Parse(File.ReadAllText(namesFile)) : new JObject();
                // Only this profile's key, e.g. "profile3", is replaced; the names of the other
                // profiles already in the file are kept.
                names[$"profile{ToolbarState.CurrentProfile}"] = txtProfileName.Text.Trim();
                Directory.CreateDirectory(folder);
                File.WriteAllText(namesFile, names.ToString(Formatting.Indented));
                ToolbarState.NotifyProfileNamesChanged();
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("FormattingOptionsWindowControl.Rename", ex);
                MessageBox.Show($"Error renaming the profile:\n{ex.Message}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnTeamFolder_Click(object sender, RoutedEventArgs e)
        {
            string folder = txtTeamFolder.Text.Trim();
            if (!Directory.Exists(folder))
            {
                MessageBox.Show("The folder does not exist or is not accessible.", "Team Folder", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Stored in the shared settings.json, which is read again on every team profile
            // lookup.
            SharedProfileStorage.SetTeamProfilesPath(folder);
            // the team names, and in team mode the profile shown, now come from the new folder
            ToolbarState.NotifyProfileNamesChanged();
            LoadProfile();
        }

        public void ToolbarReportFeedback()
        {
            // Rereads the history file so the dialog also sees runs stored since the last load.
            // ShowDialog blocks until the window closes.
            FeedbackHistoryStore.Initialize();
            new FeedbackWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        public void ToolbarAbout()
        {
            ToolbarToolsMenuCommands.ShowAbout();
        }
    }
}
