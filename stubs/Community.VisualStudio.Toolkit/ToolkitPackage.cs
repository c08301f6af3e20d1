// Stand-in for Community.VisualStudio.Toolkit: an AsyncPackage that registers the [Command] classes and the
// BaseToolWindow classes of the package's assembly.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Community.VisualStudio.Toolkit
{
    public abstract class ToolkitPackage : AsyncPackage
    {
        private readonly Dictionary<Type, IToolWindowProvider> _toolWindows = new Dictionary<Type, IToolWindowProvider>();

        public async Task RegisterCommandsAsync()
        {
            await JoinableTaskFactory.SwitchToMainThreadAsync();
            var commandService = (OleMenuCommandService)await GetServiceAsync(typeof(IMenuCommandService));
            // Only the package's own assembly is scanned and nothing is returned, whereas the
            // toolkit's RegisterCommandsAsync accepts further assemblies and returns the commands
            // it created.
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                var attribute = type.GetCustomAttribute<CommandAttribute>();
                if (attribute != null && Activator.CreateInstance(type, true) is IBaseCommand command)
                {
                    commandService.AddCommand(command.CreateCommand(new CommandID(GetType().GUID, attribute.Id)));
                }
            }
        }

        public void RegisterToolWindows()
        {
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(IToolWindowProvider).IsAssignableFrom(type))
                {
                    var toolWindow = (IToolWindowProvider)Activator.CreateInstance(type, true);
                    toolWindow.SetPackage(this);
                    _toolWindows[toolWindow.PaneType] = toolWindow;
                }
            }
        }

        public override IVsAsyncToolWindowFactory GetAsyncToolWindowFactory(Guid toolWindowType)
        {
            foreach (Type paneType in _toolWindows.Keys)
            {
                if (paneType.GUID == toolWindowType)
                {
                    return this;
                }
            }
            return base.GetAsyncToolWindowFactory(toolWindowType);
        }

        protected override string GetToolWindowTitle(Type toolWindowType, int id)
        {
            return _toolWindows.TryGetValue(toolWindowType, out var toolWindow)
                ? toolWindow.GetTitle(id)
                : base.GetToolWindowTitle(toolWindowType, id);
        }

        protected override async Task<object> InitializeToolWindowAsync(Type toolWindowType, int id, CancellationToken cancellationToken)
        {
            return _toolWindows.TryGetValue(toolWindowType, out var toolWindow)
                ? await toolWindow.CreateAsync(id, cancellationToken)
                : await base.InitializeToolWindowAsync(toolWindowType, id, cancellationToken);
        }

        /// <summary>
        /// The panes have a parameterless constructor, so the content made by CreateAsync is set here.
        /// </summary>
        protected override WindowPane InstantiateToolWindow(Type toolWindowType, object context)
        {
            if (context is FrameworkElement content)
            {
                var pane = (ToolWindowPane)Activator.CreateInstance(toolWindowType, true);
                pane.Content = content;
                return pane;
            }
            return base.InstantiateToolWindow(toolWindowType, context);
        }
    }
}
