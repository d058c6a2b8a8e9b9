// Small stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written from its callers in this repo.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The behaviors of one object: each behavior added is attached to it, each one removed is detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _snapshot = new List<Behavior>();
        private DependencyObject _associatedObject;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
            {
                return;
            }

            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior collection is already attached to another object.");
            }

            _associatedObject = dependencyObject;
            foreach (var behavior in this)
            {
                behavior.Attach(dependencyObject);
            }
        }

        internal void Detach()
        {
            foreach (var behavior in this)
            {
                behavior.Detach();
            }

            _associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject != null)
            {
                foreach (var removed in _snapshot.Except(this).ToList())
                {
                    removed.Detach();
                }

                // Adding a behavior that is already in the collection throws
                // InvalidOperationException in the library. Here, the set difference finds nothing
                // new, so it passes silently.
                foreach (var added in this.Except(_snapshot).ToList())
                {
                    added.Attach(_associatedObject);
                }
            }

            _snapshot.Clear();
            _snapshot.AddRange(this);
        }
    }
}
