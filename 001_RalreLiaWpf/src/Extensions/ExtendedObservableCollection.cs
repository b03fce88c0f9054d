/*
 * An ObservableCollection whose CollectionChanged events can be switched off. Changes made while
 * detached are never reported afterwards, and property-change notifications still fire.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RalreLia.Wpf.Extensions;

public class ExtendedObservableCollection<T> : ObservableCollection<T>
{
    private bool _collectionChangedDetached;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_collectionChangedDetached)
            return;

        base.OnCollectionChanged(e);
    }

    public void DetachCollectionChangedEvent()
    {
        _collectionChangedDetached = true;
    }

    public void AttachCollectionChangedEvent()
    {
        _collectionChangedDetached = false;
    }
}
