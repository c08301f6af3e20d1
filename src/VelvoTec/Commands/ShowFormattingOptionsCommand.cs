/*
 * Menu command that shows the formatting options tool window; any failure is logged and reported
 * in an error message box rather than thrown.
 */
using System;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.ToolWindows;
using VelvoTec.Utilities;

namespace VelvoTec.Commands
{
    [Command(PackageIds.MyCommand0)]
    internal sealed class ShowFormattingOptionsCommand : BaseCommand<ShowFormattingOptionsCommand>
    {
        protected override async System.Threading.Tasks.Task ExecuteAsync(OleMenuCmdEventArgs e)
        {
            try
            {
                // Show the Tool Window (single instance)
                await FormattingOptionsWindow.ShowAsync();
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("ShowFormattingOptionsCommand.ExecuteAsync", ex);
                // This box is the only sign of failure the user sees, because the exception is not
                // rethrown.
                MessageBox.Show($"Error opening formatting options:\n{ex.Message}",
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
