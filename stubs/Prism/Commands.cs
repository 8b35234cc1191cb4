// Replaces Prism.Core's commands (Prism.Commands): DelegateCommand, DelegateCommand<T>, DelegateCommandBase, CompositeCommand.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// CanExecuteChanged is raised on the synchronization context the command was created on, so a
    /// change reported from a worker thread reaches the UI on its own thread.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public virtual event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => OnCanExecuteChanged();

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the owner of the observed property reports it changed.
        /// </summary>
        protected void ObservesPropertyInternal(LambdaExpression propertyExpression)
        {
            if (!(propertyExpression.Body is MemberExpression member) || member.Expression == null)
                throw new ArgumentException("Expected a property access such as () => Property", nameof(propertyExpression));

            if (!(Expression.Lambda(member.Expression).Compile().DynamicInvoke() is INotifyPropertyChanged owner))
                throw new ArgumentException("The property owner does not implement INotifyPropertyChanged", nameof(propertyExpression));

            var name = member.Member.Name;
            owner.PropertyChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    RaiseCanExecuteChanged();
            };
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _executeMethod = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecuteMethod = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        protected override void Execute(object parameter) => _executeMethod();

        protected override bool CanExecute(object parameter) => _canExecuteMethod();

        /// <summary>
        /// The observed boolean property becomes the CanExecute answer.
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> execute)
            : this(execute, _ => true)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _executeMethod = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecuteMethod = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        protected override void Execute(object parameter) => _executeMethod(Cast(parameter));

        protected override bool CanExecute(object parameter) => _canExecuteMethod(Cast(parameter));

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            _canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        // A null parameter (nothing bound yet) becomes default(T).
        private static T Cast(object parameter) => parameter == null ? default : (T)parameter;
    }

    /// <summary>
    /// Executes every registered command; can execute only when all of them can.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new List<ICommand>();
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        private IList<ICommand> RegisteredCommands
        {
            get { lock (_registeredCommands) return _registeredCommands.ToList(); }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            if (command == this) throw new ArgumentException("A composite command cannot register itself", nameof(command));

            lock (_registeredCommands)
            {
                if (_registeredCommands.Contains(command))
                    throw new InvalidOperationException("The command is already registered");
                _registeredCommands.Add(command);
            }

            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = RegisteredCommands;
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in RegisteredCommands)
                command.Execute(parameter);
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e) => OnCanExecuteChanged();
    }
}
