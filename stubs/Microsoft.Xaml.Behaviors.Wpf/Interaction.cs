// Stand-in for Microsoft.Xaml.Behaviors' Interaction and BehaviorCollection
// (Microsoft.Xaml.Behaviors.Wpf), written from the calls of 001_RalreLiaWpf: behaviors added to an
// element's collection are attached to it, removed ones detached.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// The element's behavior collection, made on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject _owner;
        private readonly List<Behavior> _attached = new List<Behavior>();

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Compares the collection with the behaviors attached so far, so every kind of change
        /// (a reset from Clear too) detaches what left and attaches what came.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Behavior behavior in _attached.Except(this).ToList())
            {
                behavior.Detach();
                _attached.Remove(behavior);
            }
            foreach (Behavior behavior in this.Except(_attached).ToList())
            {
                behavior.Attach(_owner);
                _attached.Add(behavior);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection(null);
    }
}
