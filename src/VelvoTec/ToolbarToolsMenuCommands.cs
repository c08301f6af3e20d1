/*
 * Registers the toolbar's Report Feedback and About commands. Each handler first looks for the
 * settings tool window's control through FormattingOptionsWindowControl.CurrentInstance and
 * delegates to it when one exists. Otherwise it falls back to a standalone UI: a modal
 * FeedbackWindow or an About message box. Exceptions in either handler are logged, not shown.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.ToolWindows;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec {
    /// <summary>
    /// Toolbar Tools Menu Commands: Report Feedback, About
    /// Formatting Options now handled by native Tool Window
    /// </summary>
    public static class ToolbarToolsMenuCommands {

        /// <summary>
        /// Initialize all tools menu commands
        /// </summary>
        public static async Task InitializeAsync(AsyncPackage package) {
            await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            OleMenuCommandService commandService =
                await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (commandService == null) {
                return;
            }

            Guid guid = PackageGuids.VelvoTecVSIX;

            // Register Report, About commands
            Register(commandService, guid, PackageIds.ToolbarReportFeedback, OnReportFeedback);
            Register(commandService, guid, PackageIds.ToolbarAbout, OnAbout);
        }

        /// <summary>
        /// Shared helper for plain commands. No BeforeQueryStatus handler is attached, so nothing
        /// in this class changes their text or state afterwards.
        /// </summary>
        private static void Register(OleMenuCommandService svc, Guid cmdSet, int cmdId, EventHandler handler) {
            CommandID commandID = new CommandID(cmdSet, cmdId);
            OleMenuCommand command = new OleMenuCommand(handler, commandID);
            svc.AddCommand(command);
        }

        private static void OnReportFeedback(object sender, EventArgs e) {
            try {
                // Trigger Report Feedback within Tool Window if open
                var toolWindow = GetToolWindowControl();
                if (toolWindow != null) {
                    // When the tool window is open, feedback is handled inside it and no separate
                    // dialog opens.
                    toolWindow.ToolbarReportFeedback();
                } else {
                    // The history store is initialized each time this fallback path runs, before
                    // the window is built.
                    FeedbackHistoryStore.Initialize();
                    var win = new VelvoTec.ToolWindows.FeedbackWindow();
                    try {
                        // Owning the dialog by the main window keeps it above Visual Studio. If no
                        // main window is found or setting the owner fails, the dialog opens
                        // unowned.
                        var mainWin = System.Windows.Application.Current?.MainWindow;
                        if (mainWin != null) win.Owner = mainWin;
                    } catch { }
                    // Blocks until the user closes the feedback window.
                    win.ShowDialog();
                }
            }
            catch (Exception ex) {
                DebugLogger.LogException("ToolbarToolsMenu.OnReportFeedback", ex);
            }
        }

        private static void OnAbout(object sender, EventArgs e) {
            try {
                var toolWindow = GetToolWindowControl();
                // Uses the same tool-window-first rule as Report Feedback.
                if (toolWindow != null)
                    toolWindow.ToolbarAbout();
                else
                    ShowAbout();
            }
            catch (Exception ex) {
                DebugLogger.LogException("ToolbarToolsMenu.OnAbout", ex);
            }
        }

        /// <summary>
        /// Internal so that other code in the assembly can show the same About box.
        /// </summary>
        internal static void ShowAbout() {
            // The license wording depends only on this cached check: true shows "Pro License", and
            // anything else shows "Free Version".
            bool isPro = LicenseChecker.IsLicenseValidCached();
            string licenseStatus = isPro ? "Pro License" : "Free Version";
            System.Windows.MessageBox.Show(
                $"VelvoTec Extension\n\nLicense: {licenseStatus}\n\nWebsite: https://www.formatter.example\nSupport: info@formatter.example",
                "About VelvoTec",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns null when no control instance is currently set, which selects the fallback paths
        /// above.
        /// </summary>
        private static FormattingOptionsWindowControl GetToolWindowControl() {
            return FormattingOptionsWindowControl.CurrentInstance;
        }
    }
}
