/*
 * Adds a menu command that shows or hides a named command bar through the DTE automation model and
 * keeps a check mark in step with that bar's visibility. InitializeAsync must run first: it
 * registers the command and hooks OnBeforeQueryStatus. OnBeforeQueryStatus reads the bar's state
 * through IsToolbarVisible each time the command's status is queried, while OnExecute flips that
 * state. Both paths look the bar up by the same literal name, so renaming the bar means changing
 * both places.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VelvoTec.Utilities;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;

namespace VelvoTec
{
    /// <summary>
    /// Registers a menu command that flips the visibility of the "VelvoTec" command bar and shows a
    /// check mark while that bar is visible.
    /// </summary>
    public static class ToggleToolbarCommand
    {
        /// <summary>
        /// Set only when registration succeeds and stays null if the command service could not be
        /// obtained, which is why OnBeforeQueryStatus checks it.
        /// </summary>
        private static OleMenuCommand _command;

        public static async Task InitializeAsync(AsyncPackage package)
        {
            // Service access and AddCommand happen on the UI thread, so the switch comes before
            // anything else.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // If the service is missing or is not an OleMenuCommandService, nothing is registered
            // and the method returns quietly.
            if (await package.GetServiceAsync(typeof(IMenuCommandService)) is OleMenuCommandService commandService)
            {
                var toggleCommandId = new CommandID(PackageGuids.VelvoTecVSIX, PackageIds.ToggleToolbar);
                _command = new OleMenuCommand(OnExecute, toggleCommandId);
                _command.BeforeQueryStatus += OnBeforeQueryStatus;
                commandService.AddCommand(_command);
            }
        }

        private static void OnExecute(object sender, EventArgs e)
        {
            try
            {
                ThreadHelper.ThrowIfNotOnUIThread();

                // Make sure UI shell is available
                if (!(Package.GetGlobalService(typeof(SVsUIShell)) is IVsUIShell))
                {
                    // Without the UI shell service the click does nothing and nothing is logged.
                    return;
                }

                // Try to find and toggle the toolbar
                // Try using DTE2 CommandBars
                try
                {
                    if (Package.GetGlobalService(typeof(DTE)) is DTE dte)
                    {
                        if (dte.CommandBars is CommandBars commandBars)
                        {
                            string toolbarName = "VelvoTec";
                            
                            try
                            {
                                // The CommandBars indexer throws rather than returning null when
                                // no bar has this name, and the inner catch turns that into a log
                                // line.
                                CommandBar bar = commandBars[toolbarName];
                                // Returning here skips the not-found log. For example, a visible
                                // bar becomes hidden on this click and the next status query
                                // clears the check mark.
                                bar.Visible = !bar.Visible;
                                return;
                            }
                            catch
                            {
                                DebugLogger.Log($"ToggleToolbar: Could not find toolbar by name '{toolbarName}'");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.LogException("ToggleToolbar.OnExecute.DTE", ex);
                }
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("ToggleToolbar.OnExecute", ex);
            }
        }

        private static void OnBeforeQueryStatus(object sender, EventArgs e)
        {
            if (_command != null)
            {
                _command.Checked = IsToolbarVisible();
            }
        }

        /// <summary>
        /// Any failure, such as a missing bar or a call made off the UI thread, yields false, so
        /// the command shows unchecked rather than throwing out of the status query.
        /// </summary>
        private static bool IsToolbarVisible()
        {
            try
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                
                if (Package.GetGlobalService(typeof(DTE)) is DTE dte)
                {
                    if (dte.CommandBars is CommandBars commandBars)
                    {
                        try
                        {
                            CommandBar bar = commandBars["VelvoTec"];
                            return bar.Visible;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
