/*
 * Attached properties that set an element's DataContext from TypedDataContext once the value's
 * exact runtime type equals ExpectedType, while values derived from StyleViewModelBase are passed
 * through at once. On a mismatch the change callback starts a 100 ms poll that re-reads
 * TypedDataContext on the UI thread until the type matches. The poll's subscription is kept in a
 * private attached property, so the next change disposes the previous poll before deciding again.
 */
using System.Reactive.Linq;
using System.Windows;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public class DataContextTypedBindingProperty : FrameworkElement
{
    public static DependencyProperty TypedDataContextProperty = DependencyProperty.RegisterAttached(
        "TypedDataContext",
        typeof(object),
        typeof(DataContextTypedBindingProperty),
        new PropertyMetadata(
            null,
            new PropertyChangedCallback((sender, e) =>
            {
                // ExpectedType has no callback and is read only here, so it must be set before
                // TypedDataContext changes, or the change is ignored.
                var expectedType = sender.GetValue(ExpectedTypeProperty) as Type;
                if (sender is not FrameworkElement fe)
                    return;

                if (expectedType == null)
                    return;

                IDisposable? subscription = null;
                (fe.GetValue(PollingSubscriptionProperty) as IDisposable)?.Dispose();
                if (e.NewValue is StyleViewModelBase)
                    fe.DataContext = e.NewValue;

                // The check uses GetType equality, so a subclass of ExpectedType or a null value
                // counts as a mismatch and starts polling.
                if(expectedType != e.NewValue?.GetType())
                    subscription = Observable.Interval(TimeSpan.FromMilliseconds(100))
                        .Subscribe(_ =>
                        {
                            fe.Dispatcher.Invoke(() =>
                            {
                                var newValue = sender.GetValue(TypedDataContextProperty);
                                if (newValue is StyleViewModelBase)
                                    fe.DataContext = newValue;
                                if(expectedType == newValue?.GetType())
                                {
                                    fe.DataContext = newValue;
                                    // Stops the poll from inside its own tick once a value of the
                                    // exact type arrives.
                                    subscription?.Dispose();
                                }
                            });
                        });
                else
                {
                    fe.DataContext = e.NewValue;
                }
                // Stores null when the type matched, so the next change finds no leftover poll to
                // dispose.
                fe.SetValue(PollingSubscriptionProperty, subscription);
            })
        )
    );

    public static DependencyProperty ExpectedTypeProperty = DependencyProperty.RegisterAttached(
        "ExpectedType",
        typeof(Type),
        typeof(DataContextTypedBindingProperty),
        new PropertyMetadata(null)
    );

    private static readonly DependencyProperty PollingSubscriptionProperty = DependencyProperty.RegisterAttached(
        "PollingSubscription",
        typeof(IDisposable),
        typeof(DataContextTypedBindingProperty),
        new PropertyMetadata(null)
    );

    public static object GetTypedDataContext(FrameworkElement target) =>
        target.GetValue(TypedDataContextProperty);

    public static void SetTypedDataContext(FrameworkElement target, object? value) =>
        target.SetValue(TypedDataContextProperty, value);

    public static Type GetExpectedType(FrameworkElement target) => (Type)target.GetValue(ExpectedTypeProperty);

    public static void SetExpectedType(FrameworkElement target, Type? value) =>
        target.SetValue(ExpectedTypeProperty, value);
}
