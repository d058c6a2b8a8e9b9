// Small stand-in for the Prism.Wpf package, written from its callers in this repo.
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        /// <summary>
        /// Prism throws for a null delegate, and throws InvalidCastException when T is a
        /// non-nullable value type. This stub does neither.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecuteMethod(ToT(parameter));
        }

        public override void Execute(object parameter)
        {
            _executeMethod(ToT(parameter));
        }

        private static T ToT(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }

        public DelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }
    }
}
