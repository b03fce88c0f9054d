/*
 * Code-behind for a control that shows a title: Title is a bindable string dependency property,
 * null by default, and the constructor loads the control's XAML.
 */
using System.Windows;

namespace RalreLia.Wpf.Assets.Controls;

public partial class TitleBox
{
    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(TitleBox), new PropertyMetadata(null));

    public TitleBox()
    {
        InitializeComponent();
    }


}
