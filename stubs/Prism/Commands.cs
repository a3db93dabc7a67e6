// Stands in for Prism's commands (Prism.Commands: DelegateCommand, DelegateCommand<T>), written from the
// app's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext;
        private readonly HashSet<string> _observedPropertyNames = new HashSet<string>();

        protected DelegateCommandBase()
        {
            _synchronizationContext = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>Raises CanExecuteChanged, on the thread that made the command when it had a synchronization context.</summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the owner of the property named by <paramref name="propertyExpression"/>
        /// (written <c>() => Property</c> or <c>() => this.Property</c>) reports it changed.
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            if (!(propertyExpression.Body is MemberExpression member))
                throw new NotSupportedException("Only a property of an object can be observed: " + propertyExpression);

            var propertyName = member.Member.Name;
            // Observed properties are keyed here by member name alone, so () => A.Title and () =>
            // B.Title clash and the second throws; Prism keys them by the whole expression text.
            if (!_observedPropertyNames.Add(propertyName))
                throw new ArgumentException($"{propertyExpression} is already being observed.", nameof(propertyExpression));

            // The owner is evaluated once, at this call, and only that last owner is watched.
            // Prism follows each link of a chain such as () => Item.Name, but here a later
            // replacement of Item is not followed.
            var owner = member.Expression is ConstantExpression constant
                ? constant.Value
                : Expression.Lambda(member.Expression).Compile().DynamicInvoke();

            if (owner is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                        RaiseCanExecuteChanged();
                };
            }
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
                throw new ArgumentNullException(nameof(executeMethod), "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute()
        {
            _executeMethod();
        }

        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>The observed bool property becomes the can-execute condition.</summary>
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

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            // Prism also rejects a non-nullable value type for T here, but this stub does not, so
            // a null parameter fails only at the cast in Execute or CanExecute.
            if (executeMethod == null || canExecuteMethod == null)
                throw new ArgumentNullException(nameof(executeMethod), "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        protected override void Execute(object parameter) => Execute((T)parameter);

        protected override bool CanExecute(object parameter) => CanExecute((T)parameter);

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>The observed bool property becomes the can-execute condition.</summary>
        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            _canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }
}
