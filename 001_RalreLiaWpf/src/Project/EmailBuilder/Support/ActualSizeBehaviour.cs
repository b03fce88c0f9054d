/*
 * Copies an element's rendered width and height into two attached properties on every SizeChanged,
 * and each change of those properties is written into the same element's MinWidth and MinHeight.
 * OnAttached subscribes the static handler and OnDetaching removes it, so the element tracks its
 * size only while the behavior is attached. As a result, the last measured size becomes the
 * element's minimum size.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public class ActualSizeBehaviour : Behavior<FrameworkElement>
{
    /// <summary>
    /// With the 0.0 default, MinWidth is left alone until a measured width differs from the stored
    /// value, because the callback runs only when the value changes.
    /// </summary>
    public static readonly DependencyProperty ActualWidthProperty =
        DependencyProperty.RegisterAttached(
            "ActualWidth",
            typeof(double),
            typeof(ActualSizeBehaviour),
            new PropertyMetadata(0.0, OnWidthPropertyChanged));

    public static readonly DependencyProperty ActualHeightProperty =
        DependencyProperty.RegisterAttached(
            "ActualHeight",
            typeof(double),
            typeof(ActualSizeBehaviour),
            new PropertyMetadata(0.0, OnHeightPropertyChanged));

    public static double GetActualWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(ActualWidthProperty);
    }

    public static void SetActualWidth(DependencyObject obj, double value)
    {
        obj.SetValue(ActualWidthProperty, value);
    }

    public static double GetActualHeight(DependencyObject obj)
    {
        return (double)obj.GetValue(ActualHeightProperty);
    }

    public static void SetActualHeight(DependencyObject obj, double value)
    {
        obj.SetValue(ActualHeightProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject is null)
            return; // Prevent errors if AssociatedObject is null

        // The handler is static and finds the element through sender, so the matching -= in
        // OnDetaching removes this same subscription.
        AssociatedObject.SizeChanged += Element_SizeChanged;
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject is null)
            return; // Prevent errors when detaching

        // Unsubscribes before base.OnDetaching, while AssociatedObject still refers to the
        // element.
        AssociatedObject.SizeChanged -= Element_SizeChanged;
        base.OnDetaching();
    }

    private static void Element_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            UpdateActualWidth(element);
            UpdateActualHeight(element);
        }
    }

    private static void UpdateActualWidth(FrameworkElement element)
    {
        SetActualWidth(element, element.ActualWidth);
    }

    private static void UpdateActualHeight(FrameworkElement element)
    {
        SetActualHeight(element, element.ActualHeight);
    }

    private static void OnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element)
            return;

        // For example, a layout pass that gives ActualWidth 240 sets the attached value to 240,
        // which arrives here and makes MinWidth 240.
        element.SetValue(FrameworkElement.MinWidthProperty, (double)e.NewValue);
    }

    private static void OnHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element)
            return;

        element.SetValue(FrameworkElement.MinHeightProperty, (double)e.NewValue);
    }
}
