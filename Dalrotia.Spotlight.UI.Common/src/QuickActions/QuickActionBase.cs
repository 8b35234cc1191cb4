/*
 * Serves as the base for quick actions. Subclasses supply the title id, icon and app command name.
 * ExecuteCommand dispatches that name with CommandParameter through the task runner on a
 * thread-pool thread.
 */
using System.Windows.Input;
using Prism.Commands;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Plugin.Interface;

namespace Dalrotia.Spotlight.UI.Common.QuickActions
{
    public abstract class QuickActionBase : IQuickAction
    {
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;
        private readonly ITaskRunner _taskRunner;

        public abstract string TitleLocId { get; }
        public abstract string IconResourceName { get; }
        protected abstract string AppCommandName { get; }
        public virtual bool IsAvailable { get; protected set; } = true;
        
        protected QuickActionBase(IAppCommandsDispatcher appCommandsDispatcher, ITaskRunner taskRunner)
        {
            _appCommandsDispatcher = appCommandsDispatcher;
            _taskRunner = taskRunner;
            // CanExecute is constant true, so IsAvailable does not gate this command.
            ExecuteCommand = new DelegateCommand(ExecuteCommandAsync, () => true);
        }

        public ICommand ExecuteCommand { get; }
        
        protected virtual string CommandParameter { get; set; }

        private void ExecuteCommandAsync()
        {
            // AppCommandName and CommandParameter are read inside the lambda, so the values in
            // effect when it runs on the pool thread are the ones used.
            _taskRunner.StartOnThreadPoolThread(() => _appCommandsDispatcher.DispatchAsync(AppCommandName, CommandParameter));
        }
    }
}
