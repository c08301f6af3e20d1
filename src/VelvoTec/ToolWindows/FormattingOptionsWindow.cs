/*
 * Defines a tool window, through the toolkit's BaseToolWindow base class, that hosts the
 * formatting options control. CreateAsync switches to the UI thread, builds the control, calls its
 * Initialize method before returning it, and logs each step.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;

namespace VelvoTec.ToolWindows
{
    public class FormattingOptionsWindow : Community.VisualStudio.Toolkit.BaseToolWindow<FormattingOptionsWindow>
    {
        public override string GetTitle(int toolWindowId) => "VelvoTec Formatting Options";

        public override Type PaneType => typeof(Pane);

        public override async Task<FrameworkElement> CreateAsync(int toolWindowId, CancellationToken cancellationToken)
        {
            DebugLogger.Log("=== FormattingOptionsWindow.CreateAsync started ===");
            
            try
            {
                DebugLogger.Log("Switching to main thread...");
                // WPF controls must be created on the UI thread; the token lets the switch stop if
                // window creation is cancelled.
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
                
                DebugLogger.Log("Creating FormattingOptionsWindowControl...");
                var control = new FormattingOptionsWindowControl();
                DebugLogger.Log("FormattingOptionsWindowControl created");
                
                DebugLogger.Log("Calling Initialize...");
                control.Initialize();
                DebugLogger.Log("FormattingOptionsWindowControl initialized");
                
                DebugLogger.Log("=== FormattingOptionsWindow.CreateAsync completed ===");
                return control;
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("FormattingOptionsWindow.CreateAsync", ex);
                // Rethrown after logging so the caller still sees the failure.
                throw;
            }
        }

        /// <summary>
        /// The GUID identifies this pane type to the shell, so it must stay stable and unique; the
        /// constructor only sets the window's icon.
        /// </summary>
        [Guid("B8F8D9E2-3B4C-4D5E-8F9A-1B2C3D4E5F6B")]
        internal class Pane : ToolWindowPane
        {
            public Pane()
            {
                BitmapImageMoniker = KnownMonikers.SettingsGroup;
            }
        }
    }
}
