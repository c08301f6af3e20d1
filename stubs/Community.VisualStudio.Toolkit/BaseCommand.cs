// Stand-in for Community.VisualStudio.Toolkit: [Command] classes, registered by ToolkitPackage.RegisterCommandsAsync.
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;

namespace Community.VisualStudio.Toolkit
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CommandAttribute : Attribute
    {
        /// <summary>
        /// The command set is the package's GUID.
        /// </summary>
        public CommandAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    internal interface IBaseCommand
    {
        OleMenuCommand CreateCommand(CommandID id);
    }

    public abstract class BaseCommand<T> : IBaseCommand where T : BaseCommand<T>, new()
    {
        OleMenuCommand IBaseCommand.CreateCommand(CommandID id)
        {
            // Only an exec handler is attached here, whereas the toolkit's BaseCommand also wires
            // BeforeQueryStatus to an overridable method.
            return new OleMenuCommand((sender, e) =>
                _ = ThreadHelper.JoinableTaskFactory.RunAsync(() => ExecuteAsync(e as OleMenuCmdEventArgs)), id);
        }

        protected abstract Task ExecuteAsync(OleMenuCmdEventArgs e);
    }
}
