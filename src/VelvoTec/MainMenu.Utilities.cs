/*
 * Adds a menu command that reports license status. It looks for license.cfg under the roaming
 * AppData folder in VelvoTec\License. If the file is absent, it warns the user and stops.
 * Otherwise it builds a License from that path with the "SSMS" argument, runs checklicenseKeyOK,
 * and then reads getCheckMessage. The message is shown as an information box when the key is
 * accepted and as a warning otherwise.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec {
    /// <summary>
    /// Check License command - auto-registered via [Command]
    /// </summary>
    [Command(PackageIds.CheckLicense)]
    internal sealed class CheckLicenseCommand : BaseCommand<CheckLicenseCommand> {
        protected override async Task ExecuteAsync(OleMenuCmdEventArgs e) {
            string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "VelvoTec", "License", "license.cfg");

            // A missing file is handled before any License object is created, so License is only
            // constructed with a path that existed at this check.
            if (!File.Exists(path)) {
                await VS.MessageBox.ShowWarningAsync(
                    "VelvoTec License",
                    "No license file found.\n\nPlease register via Settings > Register Pro.");
                return;
            }

            var license = new com.velvotec.license.License(path, "SSMS");
            bool ok = license.checklicenseKeyOK();
            // The message is fetched after the check and is shown in both outcomes.
            string message = license.getCheckMessage();

            if (ok) {
                // The button the user picks is not inspected. OK and Cancel both simply close the
                // box.
                await VS.MessageBox.ShowAsync(
                    "VelvoTec License",
                    message,
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGICON.OLEMSGICON_INFO,
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL,
                    Microsoft.VisualStudio.Shell.Interop.OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
            } else {
                // On failure, only the message from License is shown, with no hint about
                // registering.
                await VS.MessageBox.ShowWarningAsync(
                    "VelvoTec License",
                    message);
            }
        }
    }
}
