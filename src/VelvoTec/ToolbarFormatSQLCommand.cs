/*
 * Registers the toolbar's Format SQL button. The button formats the active document with whichever
 * profile ToolbarState currently holds and keeps its caption as "Format SQL [name]".
 * InitializeAsync has to run first. It makes sure ToolbarState is initialized, creates the single
 * command and stores it in _command, and wires the caption refresh to BeforeQueryStatus and to
 * both ToolbarState change events. OnExecute captures the current profile, runs the async document
 * and options lookup synchronously, and passes the result to ProcessCommand.process, logging any
 * exception instead of surfacing it.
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
    /// Toolbar Format SQL Command - formats SQL using the currently selected profile
    /// </summary>
    public static class ToolbarFormatSQLCommand {
        /// <summary>
        /// Kept so that event handlers can rewrite the caption. It stays null until InitializeAsync
        /// registers the command, and UpdateButtonText returns early in that case.
        /// </summary>
        private static OleMenuCommand _command;

        /// <summary>
        /// Initializes the Format SQL toolbar command
        /// </summary>
        public static async Task InitializeAsync(AsyncPackage package) {
            // The command service and the OleMenuCommand are obtained and created on the UI
            // thread.
            await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            OleMenuCommandService commandService = 
                await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

            // Without the service, no command is registered and no ToolbarState event is
            // subscribed.
            if (commandService == null) {
                return;
            }

            // Ensure ToolbarState is properly initialized before any operations
            ToolbarState.EnsureInitialized();

            CommandID commandID = new CommandID(PackageGuids.VelvoTecVSIX, PackageIds.ToolbarFormatSQL);
            _command = new OleMenuCommand(OnExecute, commandID);
            _command.BeforeQueryStatus += OnBeforeQueryStatus;
            commandService.AddCommand(_command);

            // Subscribe to changes
            ToolbarState.ProfileChanged += (num, isTeam) => UpdateButtonText();
            ToolbarState.ProfileNamesChanged += UpdateButtonText;
            
            // Initial update
            UpdateButtonText();
        }

        private static void OnExecute(object sender, EventArgs e) {
            try {
                ToolbarState.EnsureInitialized();
                // The profile is read once, before the async block, so the lambda uses the value
                // current at click time.
                int profileId = ToolbarState.CurrentProfile;

                // OnExecute is a plain event handler and cannot await, so Run blocks until the
                // lookup and the formatting finish. Exceptions thrown inside are rethrown here and
                // reach the catch below.
                Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.Run(async () => {
                    var docView = await VS.Documents.GetActiveDocumentViewAsync();
                    if (docView == null) {
                        MessageBox.Show("No editor window is open.\nPlease open a SQL file first.", "VelvoTec",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    var options = await General.GetLiveInstanceAsync();
                    ProcessCommand.process(profileId, docView, options);
                });
            }
            catch (Exception ex) {
                DebugLogger.LogException("ToolbarFormatSQL.OnExecute", ex);
            }
        }

        private static void OnBeforeQueryStatus(object sender, EventArgs e) {
            UpdateButtonText();
        }

        /// <summary>
        /// Called from BeforeQueryStatus and from both events, so it must be cheap and must never
        /// throw.
        /// </summary>
        private static void UpdateButtonText() {
            if (_command == null) return;
            
            // Any failure, such as a null names dictionary, falls into the catch, which resets the
            // caption to plain "Format SQL" without a profile name.
            try {
                ToolbarState.EnsureInitialized();
                var names = ToolbarState.GetAllProfileDisplayNames();
                
                bool isTeam = ToolbarState.UseTeamProfile;
                int profileId = ToolbarState.CurrentProfile;
                // Keys are "L" or "T" plus the number, so team profile 2 is looked up as "T2".
                string key = isTeam ? $"T{profileId}" : $"L{profileId}";

                string profileName;
                // If the key is missing, the generic name is used, giving for example "Format SQL
                // [Profile 2]".
                if (!names.TryGetValue(key, out profileName)) {
                    profileName = $"Profile {profileId}";
                }

                // Format for toolbar menu: "Format SQL [ProfileName]"
                _command.Text = $"Format SQL [{profileName}]";
            }
            catch {
                // Silent failure during BeforeQueryStatus
                _command.Text = "Format SQL";
            }
        }
    }
}
