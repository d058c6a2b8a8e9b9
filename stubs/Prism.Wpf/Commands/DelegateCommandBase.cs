// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged on the synchronization context the command was created on.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the owner of the given property reports that it changed.
        /// </summary>
        protected void ObservesPropertyInternal<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            var memberExpression = (MemberExpression)propertyExpression.Body;
            var owner = (INotifyPropertyChanged)Expression.Lambda<Func<object>>(memberExpression.Expression).Compile()();
            owner.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == memberExpression.Member.Name)
                {
                    RaiseCanExecuteChanged();
                }
            };
        }
    }
}
