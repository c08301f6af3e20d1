// Stand-in for Community.VisualStudio.Toolkit: the active document view and message boxes of the host.
using System.Threading.Tasks;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Community.VisualStudio.Toolkit
{
    public static class VS
    {
        public static class Documents
        {
            /// <summary>
            /// Null when no text editor is active.
            /// </summary>
            public static async Task<DocumentView> GetActiveDocumentViewAsync()
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                var textManager = await AsyncServiceProvider.GlobalProvider.GetServiceAsync(typeof(SVsTextManager)) as IVsTextManager;
                if (textManager == null || textManager.GetActiveView(1, null, out IVsTextView view) != 0 || view == null
                    || view.GetBuffer(out IVsTextLines lines) != 0)
                {
                    return null;
                }

                var componentModel = await AsyncServiceProvider.GlobalProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
                ITextBuffer buffer = componentModel?.GetService<IVsEditorAdaptersFactoryService>().GetDocumentBuffer(lines);
                if (buffer == null)
                {
                    return null;
                }
                buffer.Properties.TryGetProperty(typeof(ITextDocument), out ITextDocument document);
                return new DocumentView(buffer, document?.FilePath);
            }
        }

        public static class MessageBox
        {
            public static Task<int> ShowWarningAsync(string line1, string line2 = "")
            {
                return ShowAsync(line1, line2, OLEMSGICON.OLEMSGICON_WARNING);
            }

            public static async Task<int> ShowAsync(string line1, string line2 = "",
                OLEMSGICON icon = OLEMSGICON.OLEMSGICON_INFO,
                OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OK,
                OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST)
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                // This returns the raw int from ShowMessageBox, whereas the toolkit's ShowAsync
                // returns a VSConstants.MessageBoxResult.
                return VsShellUtilities.ShowMessageBox(ServiceProvider.GlobalProvider, line2, line1, icon, buttons, defaultButton);
            }
        }
    }

    /// <summary>
    /// A text document open in the editor: its buffer and the file it was loaded from.
    /// </summary>
    public class DocumentView
    {
        /// <summary>
        /// This DocumentView has only the buffer and the path, whereas the toolkit's also exposes
        /// the text view, the document and the window frame.
        /// </summary>
        public DocumentView(ITextBuffer textBuffer, string filePath)
        {
            TextBuffer = textBuffer;
            FilePath = filePath;
        }

        public ITextBuffer TextBuffer { get; }

        public string FilePath { get; }
    }
}
