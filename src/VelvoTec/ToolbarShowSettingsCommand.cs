/*
 * Registers the toolbar's Show Settings button as a toggle for the formatting options tool window.
 * If an existing window frame is visible, the button hides it. Otherwise it shows the window,
 * creating it if needed. InitializeAsync stores the package in a static field, which OnExecute
 * uses to look the window up, so InitializeAsync must have run before the button is clicked.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec {
    /// <summary>
    /// Toolbar Show Settings Command - opens the Settings Window
    /// </summary>
    public static class ToolbarShowSettingsCommand {
        /// <summary>
        /// Assigned before any early return in InitializeAsync, so OnExecute can still reach the
        /// package even when registration was skipped.
        /// </summary>
        private static AsyncPackage _package;

        /// <summary>
        /// Initializes the Show Settings toolbar command
        /// </summary>
        public static async Task InitializeAsync(AsyncPackage package) {
            _package = package;
            
            await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            OleMenuCommandService commandService = 
                await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (commandService == null) {
                return;
            }

            CommandID commandID = new CommandID(PackageGuids.VelvoTecVSIX, PackageIds.ToolbarShowSettings);
            OleMenuCommand command = new OleMenuCommand(OnExecute, commandID);
            commandService.AddCommand(command);
        }

        private static void OnExecute(object sender, EventArgs e) {
            // FindToolWindow and the frame calls below require the UI thread. This throws if the
            // handler is entered from another thread.
            Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread(nameof(OnExecute));
            
            try {
                // The false argument means no window is created here. A window that has never been
                // opened returns null, and the code falls through to ShowAsync.
                var existingPane = _package.FindToolWindow(typeof(VelvoTec.ToolWindows.FormattingOptionsWindow.Pane), 0, false);
                if (existingPane != null) {
                    var frame = existingPane.Frame as Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame;
                    // IsVisible returns S_OK only when the frame is shown. Any other result,
                    // including a hidden existing frame, falls through to showing it.
                    if (frame != null && frame.IsVisible() == Microsoft.VisualStudio.VSConstants.S_OK) {
                        frame.Hide();
                        return;
                    }
                }
                
                // Open Settings Tool Window natively
                Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.Run(async () => 
                {
                    // Instance 0 matches the lookup above, and true lets the window be created if
                    // it does not exist yet.
                    await VelvoTec.ToolWindows.FormattingOptionsWindow.ShowAsync(0, true);
                });
            }
            catch (Exception ex) {
                // Errors from the lookup or from showing the window are logged, and the button
                // simply does nothing visible.
                DebugLogger.LogException("ToolbarShowSettings.OnExecute", ex);
            }
        }
    }
}
