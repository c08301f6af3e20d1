/*
 * Defines five menu commands, MyCommand1 to MyCommand5, that differ only in the profile number
 * they pass on. Each one is bound through the Command attribute to the matching PackageIds
 * constant. On execution, each command fetches the active document view and stops with an
 * information box if there is none. Otherwise it loads the live General options and hands the
 * profile number, the view and the options to ProcessCommand.process. No state is kept between
 * runs, and options are fetched on every click, so changes made in settings apply to the next
 * format.
 */
using System;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec {
    #region Format SQL Commands (with multi-profile support)
    /// <summary>
    /// Format SQL with Profile 1 - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.MyCommand1)]
    internal sealed class MyCommand1 : BaseCommand<MyCommand1> {
        /// <summary>
        /// Formats with profile 1. The hard-coded number passed to ProcessCommand.process is the
        /// only thing that differs from the other four commands.
        /// </summary>
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            var docView = await VS.Documents.GetActiveDocumentViewAsync();
            // With no open editor there is nothing to format. The user is told, and ProcessCommand
            // is never called.
            if (docView == null) {
                MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", 
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The live instance is fetched per click rather than cached, so current settings are
            // used.
            var options = await General.GetLiveInstanceAsync();
            ProcessCommand.process(1, docView, options);
        }
    }

    /// <summary>
    /// Format SQL with Profile 2 - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.MyCommand2)]
    internal sealed class MyCommand2 : BaseCommand<MyCommand2> {
        /// <summary>
        /// Formats with profile 2. The rest of the flow is the same as MyCommand1.
        /// </summary>
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            var docView = await VS.Documents.GetActiveDocumentViewAsync();
            // The same no-editor guard as the other profile commands.
            if (docView == null) {
                MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", 
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var options = await General.GetLiveInstanceAsync();
            ProcessCommand.process(2, docView, options);
        }
    }

    /// <summary>
    /// Format SQL with Profile 3 - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.MyCommand3)]
    internal sealed class MyCommand3 : BaseCommand<MyCommand3> {
        /// <summary>
        /// Formats with profile 3. Apart from the number, the body matches the other commands.
        /// </summary>
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            var docView = await VS.Documents.GetActiveDocumentViewAsync();
            if (docView == null) {
                MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", 
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var options = await General.GetLiveInstanceAsync();
            // Profile 3 selects which stored formatting profile ProcessCommand uses.
            ProcessCommand.process(3, docView, options);
        }
    }

    /// <summary>
    /// Format SQL with Profile 4 - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.MyCommand4)]
    internal sealed class MyCommand4 : BaseCommand<MyCommand4> {
        /// <summary>
        /// Formats with profile 4, following the same guard-then-process sequence.
        /// </summary>
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            var docView = await VS.Documents.GetActiveDocumentViewAsync();
            if (docView == null) {
                MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", 
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var options = await General.GetLiveInstanceAsync();
            // Profile 4 is passed with the same view and options as in every other command.
            ProcessCommand.process(4, docView, options);
        }
    }

    /// <summary>
    /// Format SQL with Profile 5 - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.MyCommand5)]
    internal sealed class MyCommand5 : BaseCommand<MyCommand5> {
        /// <summary>
        /// Formats with profile 5, the highest profile number these menu commands reach.
        /// </summary>
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            var docView = await VS.Documents.GetActiveDocumentViewAsync();
            if (docView == null) {
                MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", 
                    "VelvoTec", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var options = await General.GetLiveInstanceAsync();
            // Profile 5 is the last of the five fixed profile numbers.
            ProcessCommand.process(5, docView, options);
        }
    }
    #endregion
}
