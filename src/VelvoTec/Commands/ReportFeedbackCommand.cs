/*
 * Menu command that opens the feedback window as a modal dialog on the UI thread, after
 * initializing the feedback history store. Any exception is logged and shown in an error message
 * box instead of propagating.
 */
using System;
using System.Threading.Tasks;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using VelvoTec.ToolWindows;

namespace VelvoTec.Commands
{
    [Command(PackageIds.ReportFeedback)]
    internal sealed class ReportFeedbackCommand : BaseCommand<ReportFeedbackCommand>
    {
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e)
        {
            try
            {
                DebugLogger.Log("[ReportFeedbackCommand] Opening feedback window...");

                // Ensure we are on the UI thread (required for WPF window activation/visibility)
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

                // Initialize history store
                FeedbackHistoryStore.Initialize();

                // Created only after the switch to the main thread, because a WPF window belongs
                // to the thread that creates it.
                var feedbackWindow = new FeedbackWindow();

                // Set owner to VS main window for reliable activation
                try
                {
                    // Current can be null when there is no WPF application object, so the window
                    // then simply opens without an owner.
                    var mainWindow = System.Windows.Application.Current?.MainWindow;
                    if (mainWindow != null)
                    {
                        feedbackWindow.Owner = mainWindow;
                    }
                }
                catch
                {
                    // Ignore owner assignment issues; window may still be usable.
                }

                // ShowDialog blocks until the user closes the window, so the next log entry marks
                // the real close.
                feedbackWindow.ShowDialog();

                DebugLogger.Log("[ReportFeedbackCommand] Feedback window closed");
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("ReportFeedbackCommand.ExecuteAsync", ex);
                System.Windows.MessageBox.Show($"Error opening feedback window:\n{ex.Message}",
                    "VelvoTec", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
