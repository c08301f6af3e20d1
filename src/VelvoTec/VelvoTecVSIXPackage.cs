/*
 * Loads the extension in the background once the shell has initialized, then sets everything up in
 * a fixed order. First, SharedProfileStorage receives the live General options. Next come the
 * attribute-based commands and tool windows, then the static toolbar command classes, each of
 * which registers its own handlers. Finally a migration step runs, using lookups built from the
 * options schema, and any pending migration message is shown in a message box.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec
{
    /// <summary>
    /// The attributes register background autoloading, the menu resource, a General options page
    /// under "VelvoTec", and the options tool window, docked as a tab alongside the window with the
    /// given GUID.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [ProvideAutoLoad(VSConstants.UICONTEXT.ShellInitialized_string, PackageAutoLoadFlags.BackgroundLoad)]
    [InstalledProductRegistration(Vsix.Name, Vsix.Description, Vsix.Version)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid(PackageGuids.VelvoTecVSIXString)]
    [ProvideOptionPage(typeof(OptionsProvider.GeneralOptions), "VelvoTec", "General", 0, 0, true)]
    [ProvideToolWindow(typeof(VelvoTec.ToolWindows.FormattingOptionsWindow.Pane), Style = VsDockStyle.Tabbed, Window = "{3AE79031-E1BC-11D0-8F78-00A0C9110057}")]
    public sealed class VelvoTecVSIXPackage : ToolkitPackage
    {
        #region Package Members

        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            // Storage learns the shared root from General before any command or toolbar reads it
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            SharedProfileStorage.SetGeneralOptions(await General.GetLiveInstanceAsync());

            // Auto-registers all [Command()] classes in this assembly
            await this.RegisterCommandsAsync();

            // Register tool windows
            this.RegisterToolWindows();

            // Toolbar commands (registered in separate static classes)
            await ToolbarFormatSQLCommand.InitializeAsync(this);
            // These calls are awaited one after another, so each toolbar class finishes
            // registering before the next starts.
            await ToolbarProfileSelectCommands.InitializeAsync(this);
            await ToolbarToolsMenuCommands.InitializeAsync(this);
            await ToolbarShowSettingsCommand.InitializeAsync(this);
            await ToggleToolbarCommand.InitializeAsync(this);

            // One-time migration of the old Visual Studio profiles, on the main thread
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            // The schema feeds three lookups: upper-cased Id to Name, Name to Id, and upper-cased
            // Id to Type.
            var schema = OptionsSchema.Load();
            // ToDictionary throws on duplicate keys. Two options whose Ids differ only by letter
            // case, or two options sharing a Name, would make this call and the rest of
            // initialization fail.
            MigrationService.MigrateIfNeeded(
                schema.ToDictionary(p => p.Id.ToUpperInvariant(), p => p.Name),
                schema.ToDictionary(p => p.Name, p => p.Id),
                schema.ToDictionary(p => p.Id.ToUpperInvariant(), p => p.Type));
            // A null message means the migration had nothing to report, so no box is shown.
            if (MigrationService.PendingMigrationMessage != null)
            {
                await VS.MessageBox.ShowAsync("VelvoTec", MigrationService.PendingMigrationMessage);
            }
        }

        #endregion
    }
}
