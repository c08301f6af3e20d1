/*
 * Backs a dialog that assembles a plain-text feedback report and hands it off by preview,
 * clipboard, file or mail. The constructor fills the history list, whose first row is a local
 * object standing for "no formatting context", then puts a grey hint text into the description
 * box. Every output path calls BuildReport, which collects the chosen feedback type, environment
 * and license details, and the description. When a real history entry is selected, it also adds
 * that entry's SQL before and after formatting and its profile settings. The _isPlaceholder flag
 * is shared between the hint logic and GetDescription, so the hint text never reaches a report.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using Newtonsoft.Json;
using VelvoTec.Utilities;

namespace VelvoTec.ToolWindows
{
    public partial class FeedbackWindow : Window
    {
        /// <summary>
        /// True while the description box shows the hint instead of user input; GetDescription
        /// reads it and returns an empty description.
        /// </summary>
        private bool _isPlaceholder = false;
        private readonly string _placeholderText = "Please describe your feedback, issue, or idea...\n\nFor formatting issues, include:\n- What SQL did you format?\n- What did you expect?\n- What happened instead?";

        public FeedbackWindow()
        {
            // LoadHistory runs right after InitializeComponent because it fills controls created
            // there.
            InitializeComponent();
            LoadHistory();
            
            // Set placeholder initially
            txtDescription.Text = "";
            txtDescription.GotFocus += TxtDescription_GotFocus;
            txtDescription.LostFocus += TxtDescription_LostFocus;
            // The box is cleared just above so the whitespace test in ShowPlaceholder passes and
            // the hint appears on first display.
            ShowPlaceholder();

            // Update preview when selection changes
            lstHistory.SelectionChanged += (s, e) => UpdatePreviewIfExpanded();
            // These handlers are attached after ShowPlaceholder, so inserting the hint during
            // construction does not rebuild the preview; later hint swaps do fire TextChanged, but
            // GetDescription masks the hint text.
            txtDescription.TextChanged += (s, e) => UpdatePreviewIfExpanded();
        }

        private void LoadHistory()
        {
            try
            {
                var history = FeedbackHistoryStore.GetHistory();
                
                // Add "None" option first
                lstHistory.Items.Add(new NoneHistoryEntry());
                
                // Add history entries
                foreach (var entry in history)
                {
                    lstHistory.Items.Add(entry);
                }
                
                // Select "None" by default
                lstHistory.SelectedIndex = 0;
                
                // The count covers stored entries only, not the extra no-context row; for example,
                // three stored entries show "3 entries" in a four-row list.
                txtHistoryCount.Text = $"{history.Count} entries";
                DebugLogger.Log($"[FeedbackWindow] Loaded {history.Count} history entries");
            }
            catch (Exception ex)
            {
                // On failure the list still gets a selectable no-context row, so a report can be
                // built without history.
                DebugLogger.Log($"[FeedbackWindow] Error loading history: {ex.Message}");
                lstHistory.Items.Add(new NoneHistoryEntry());
                lstHistory.SelectedIndex = 0;
                txtHistoryCount.Text = "0 entries";
            }
        }

        private void ShowPlaceholder()
        {
            // Whitespace-only input counts as empty, so leaving the box with just spaces discards
            // them and brings the hint back.
            if (string.IsNullOrWhiteSpace(txtDescription.Text))
            {
                // The flag is set before the text so that the TextChanged-driven preview already
                // treats the hint as an empty description.
                _isPlaceholder = true;
                txtDescription.Text = _placeholderText;
                txtDescription.Foreground = Brushes.Gray;
            }
        }

        private void HidePlaceholder()
        {
            if (_isPlaceholder)
            {
                // The flag is cleared before the text is emptied, for the same reason in the other
                // direction.
                _isPlaceholder = false;
                txtDescription.Text = "";
                // Restores the theme's window-text brush from resources; FindResource throws if
                // the key cannot be resolved.
                txtDescription.Foreground = (Brush)this.FindResource(Microsoft.VisualStudio.Shell.VsBrushes.WindowTextKey);
            }
        }

        private void TxtDescription_GotFocus(object sender, RoutedEventArgs e)
        {
            HidePlaceholder();
        }

        private void TxtDescription_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowPlaceholder();
        }

        private string GetDescription()
        {
            if (_isPlaceholder)
                return "";
            return txtDescription.Text?.Trim() ?? "";
        }

        private string GetFeedbackType()
        {
            // Checks the radio buttons in a fixed order and falls back to the last label when none
            // of the three is checked.
            if (rbBug.IsChecked == true) return "Bug Report";
            if (rbIdea.IsChecked == true) return "Idea / Feature Request";
            if (rbFormatting.IsChecked == true) return "Formatting Issue";
            return "Other Feedback";
        }

        private FeedbackHistoryEntry? GetSelectedEntry()
        {
            // NoneHistoryEntry does not derive from FeedbackHistoryEntry, so selecting the
            // no-context row, or nothing, yields null and BuildReport leaves out the
            // formatting-context section.
            return lstHistory.SelectedItem as FeedbackHistoryEntry;
        }

        private string BuildReport()
        {
            var sb = new StringBuilder();
            var entry = GetSelectedEntry();

            // Header
            sb.AppendLine(new string('=', 60));
            sb.AppendLine("VelvoTec Feedback Report");
            sb.AppendLine(new string('=', 60));
            sb.AppendLine();

            // Basic info
            sb.AppendLine($"Type: {GetFeedbackType()}");
            sb.AppendLine($"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            // GetSSMSVersion reports the host process's main-module product name and file version.
            sb.AppendLine($"SSMS Version: {GetSSMSVersion()}");
            sb.AppendLine($"Plugin Version: {GetPluginVersion()}");
            sb.AppendLine($"Windows: {Environment.OSVersion}");
            sb.AppendLine($".NET Runtime: {Environment.Version}");
            sb.AppendLine();

            // License
            sb.AppendLine(new string('-', 60));
            sb.AppendLine("LICENSE");
            sb.AppendLine(new string('-', 60));
            try
            {
                // Any exception from the license check prints "Unknown" instead of aborting the
                // whole report.
                bool isPro = LicenseChecker.IsLicenseValidCached();
                sb.AppendLine($"Status: {(isPro ? "Pro" : "Free")}");
                
                if (isPro)
                {
                    var maskedInfo = GetMaskedLicenseInfo();
                    if (!string.IsNullOrEmpty(maskedInfo))
                    {
                        sb.AppendLine(maskedInfo);
                    }
                }
            }
            catch
            {
                sb.AppendLine("Status: Unknown");
            }
            sb.AppendLine();

            // Description
            sb.AppendLine(new string('-', 60));
            sb.AppendLine("DESCRIPTION");
            sb.AppendLine(new string('-', 60));
            var desc = GetDescription();
            // Empty input, or the hint still showing, prints a fixed marker line instead.
            sb.AppendLine(string.IsNullOrWhiteSpace(desc) ? "(No description provided)" : desc);
            sb.AppendLine();

            // History details
            if (entry != null)
            {
                sb.AppendLine(new string('-', 60));
                sb.AppendLine($"FORMATTING CONTEXT (Profile {entry.ProfileId})");
                sb.AppendLine(new string('-', 60));
                sb.AppendLine($"File: {entry.FileName}");
                sb.AppendLine($"Formatted: {entry.Timestamp}");
                sb.AppendLine();

                sb.AppendLine("--- SQL BEFORE FORMATTING ---");
                sb.AppendLine(entry.SqlBefore);
                sb.AppendLine();

                sb.AppendLine("--- SQL AFTER FORMATTING ---");
                sb.AppendLine(entry.SqlAfter);
                sb.AppendLine();

                if (!string.IsNullOrEmpty(entry.ProfileJson))
                {
                    sb.AppendLine("--- PROFILE SETTINGS ---");
                    try
                    {
                        // The stored profile JSON is parsed and re-indented for readability; if it
                        // is not valid JSON, the raw string is written instead.
                        var obj = Newtonsoft.Json.Linq.JToken.Parse(entry.ProfileJson);
                        var formatted = obj.ToString(Formatting.Indented);
                        sb.AppendLine(formatted);
                    }
                    catch
                    {
                        sb.AppendLine(entry.ProfileJson);
                    }
                }
            }

            sb.AppendLine();
            sb.AppendLine(new string('=', 60));
            sb.AppendLine("End of Report");
            sb.AppendLine(new string('=', 60));

            return sb.ToString();
        }

        private string GetSSMSVersion()
        {
            try
            {
                var process = System.Diagnostics.Process.GetCurrentProcess();
                // MainModule can throw for some processes, and the catch below maps that to
                // "Unknown" as well.
                var versionInfo = process.MainModule?.FileVersionInfo;
                if (versionInfo != null)
                {
                    return $"{versionInfo.ProductName} {versionInfo.FileVersion}";
                }
                return "Unknown";
            }
            catch
            {
                return "Unknown";
            }
        }

        private string GetPluginVersion()
        {
            try
            {
                // Reads the version of the assembly that contains this window.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown";
            }
            catch
            {
                return "Unknown";
            }
        }

        private string GetMaskedLicenseInfo()
        {
            return "";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DebugLogger.Log("[FeedbackWindow] Cancelled");
            Close();
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The expander is opened after it is filled, so later edits keep the preview
                // current through UpdatePreviewIfExpanded.
                var report = BuildReport();
                txtPreview.Text = report;
                expPreview.IsExpanded = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error generating preview:\n{ex.Message}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var report = BuildReport();
                Clipboard.SetText(report);
                
                // Change button text to indicate success, then revert
                var originalContent = btnCopy.Content.ToString();
                btnCopy.Content = "✓ Copied!";
                btnCopy.IsEnabled = false;
                
                // A DispatcherTimer ticks on the UI thread, so it may touch the button. Stopping
                // it inside the first Tick makes it fire once, about two seconds after the copy,
                // while the button stays disabled until then.
                var timer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(2)
                };
                timer.Tick += (s, args) =>
                {
                    btnCopy.Content = originalContent;
                    btnCopy.IsEnabled = true;
                    timer.Stop();
                };
                timer.Start();
                
                DebugLogger.Log("[FeedbackWindow] Report copied to clipboard");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error copying to clipboard:\n{ex.Message}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var saveDialog = new SaveFileDialog
                {
                    Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                    FileName = $"velvotec-feedback-{DateTime.Now:yyyyMMdd-HHmmss}.txt",
                    Title = "Save Feedback Report"
                };

                // The report is built only after the user confirms a path, so cancelling the
                // dialog does no work.
                if (saveDialog.ShowDialog() == true)
                {
                    var report = BuildReport();
                    // Written as UTF-8; an existing file at the chosen path is replaced.
                    File.WriteAllText(saveDialog.FileName, report, System.Text.Encoding.UTF8);
                    
                    MessageBox.Show($"Report saved to:\n{saveDialog.FileName}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                    DebugLogger.Log($"[FeedbackWindow] Report saved to: {saveDialog.FileName}");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving report:\n{ex.Message}", "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnMail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // First, save the report to a temp file that user can attach
                var tempPath = Path.GetTempPath();
                // The report goes to a temp file first so it exists even if no mail client opens;
                // two clicks within the same second produce the same name, and the second write
                // replaces the first.
                var fileName = $"velvotec-feedback-{DateTime.Now:yyyyMMdd-HHmmss}.txt";
                var filePath = Path.Combine(tempPath, fileName);
                
                var report = BuildReport();
                File.WriteAllText(filePath, report, System.Text.Encoding.UTF8);
                DebugLogger.Log($"[FeedbackWindow] Report saved to temp: {filePath}");
                
                // Build simple mailto URL (without body - too long for command line)
                var feedbackType = GetFeedbackType();
                // Subject and body are percent-escaped so spaces, line breaks and special
                // characters survive inside the mailto URI.
                var subject = Uri.EscapeDataString($"VelvoTec {feedbackType}");
                var body = Uri.EscapeDataString($"Please find the VelvoTec Feedback Report attached.\r\n\r\nReport saved to:\r\n{filePath}\r\n\r\n(Please attach the file to this email)\r\n\r\n---\r\nQuick Summary:\r\nType: {feedbackType}\r\nDescription: {GetDescription()}");
                
                // UseShellExecute below hands this URI to whatever program the system has
                // registered for mailto.
                var mailto = $"mailto:info@vendor.example?subject={subject}&body={body}";
                
                // Open email client
                Process.Start(new ProcessStartInfo
                {
                    FileName = mailto,
                    UseShellExecute = true
                });
                
                // Also explain what happened
                var result = MessageBox.Show(
                    $"Your email client should now open.\n\n" +
                    $"The report has been saved to:\n{filePath}\n\n" +
                    $"Please attach this file to your email.\n\n" +
                    $"Would you like to open the folder?",
                    "VelvoTec - Feedback Report",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Information);
                
                if (result == MessageBoxResult.Yes)
                {
                    // The /select switch opens Explorer with the report file highlighted; the path
                    // is quoted in case it contains spaces.
                    Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                }
                
                DebugLogger.Log("[FeedbackWindow] Mail client opened");
            }
            catch (Exception ex)
            {
                // Any failure, from the temp-file write to starting Explorer, ends here with a
                // message giving the manual address.
                MessageBox.Show(
                    $"Error opening mail client:\n{ex.Message}\n\n" +
                    $"You can manually send your feedback to:\ninfo@vendor.example",
                    "VelvoTec",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        private void UpdatePreviewIfExpanded()
        {
            // The report is rebuilt only while the expander is open, so selection changes and
            // keystrokes do no work when the preview is hidden.
            if (expPreview.IsExpanded)
            {
                try
                {
                    // Errors are swallowed so a failing build does not interrupt typing or
                    // selection, and the preview keeps its previous text.
                    txtPreview.Text = BuildReport();
                }
                catch { }
            }
        }

        /// <summary>
        /// Entry type for "None" option (no specific SQL context)
        /// </summary>
        private class NoneHistoryEntry
        {
            /// <summary>
            /// Read-only display values for the no-context row; it carries no SQL or profile data.
            /// </summary>
            public string Id => "";
            public string FileName => "(None)";
            public string Preview => "General feedback without specific SQL";
            public string RelativeTime => "";
            public int ProfileId => 0;
            public string DisplayText => "General feedback";
        }
    }
}
