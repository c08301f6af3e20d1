// Stand-in for Community.VisualStudio.Toolkit: a tool window whose pane and content ToolkitPackage creates.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.VisualStudio.Shell;

namespace Community.VisualStudio.Toolkit
{
    internal interface IToolWindowProvider
    {
        string GetTitle(int toolWindowId);
        Type PaneType { get; }
        Task<FrameworkElement> CreateAsync(int toolWindowId, CancellationToken cancellationToken);
        void SetPackage(ToolkitPackage package);
    }

    public abstract class BaseToolWindow<T> : IToolWindowProvider where T : BaseToolWindow<T>, new()
    {
        private static ToolkitPackage _package;

        public abstract string GetTitle(int toolWindowId);

        public abstract Type PaneType { get; }

        public abstract Task<FrameworkElement> CreateAsync(int toolWindowId, CancellationToken cancellationToken);

        void IToolWindowProvider.SetPackage(ToolkitPackage package)
        {
            _package = package;
        }

        public static async Task<ToolWindowPane> ShowAsync(int id = 0, bool create = true)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            return await _package.ShowToolWindowAsync(new T().PaneType, id, create, _package.DisposalToken);
        }
    }
}
