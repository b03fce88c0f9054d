// Stand-in for Microsoft.Xaml.Behaviors' Behavior and Behavior<T> (Microsoft.Xaml.Behaviors.Wpf),
// written from the calls of 001_RalreLiaWpf. A behavior is a Freezable so that, once in an
// element's behavior collection, its bindings resolve against that element's DataContext.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Animatable
    {
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        internal Type AssociatedType { get; }

        internal DependencyObject AssociatedObjectCore => _associatedObject;

        /// <summary>
        /// Attaches to the element and calls OnAttached. A behavior serves one element at a time.
        /// </summary>
        internal void Attach(DependencyObject associatedObject)
        {
            if (associatedObject == _associatedObject)
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (!AssociatedType.IsInstanceOfType(associatedObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {AssociatedType.Name}.");

            _associatedObject = associatedObject;
            OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching while the element is still set, then lets it go.
        /// </summary>
        internal void Detach()
        {
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected T AssociatedObject => (T)AssociatedObjectCore;
    }
}
