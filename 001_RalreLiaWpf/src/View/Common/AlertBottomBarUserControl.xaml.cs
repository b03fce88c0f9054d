using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.ViewModel.Common;

namespace RalreLia.Wpf.View.Common;

/// <summary>
/// A message bar for a window of its own: it shows the messages sent with its ClientWindowId (the
/// main window's bar takes those with 0), coloured by status, and fades them out as the main
/// window's bar does.
/// </summary>
public partial class AlertBottomBarUserControl : UserControl
{
    /// <summary>
    /// Defaults to 0, the main window's id, so a bar whose id is left unset also takes the main
    /// window's messages.
    /// </summary>
    public static readonly DependencyProperty ClientWindowIdProperty = DependencyProperty.Register(nameof(ClientWindowId), typeof(int), typeof(AlertBottomBarUserControl), new PropertyMetadata(0));

    public int ClientWindowId
    {
        get => (int)GetValue(ClientWindowIdProperty);
        set => SetValue(ClientWindowIdProperty, value);
    }

    public AlertBottomBarUserControl()
    {
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Paired with OnUnloaded, so the bar receives messages only while it is loaded. The
        // messenger holds it weakly.
        WeakReferenceMessenger.Default.Register<AlertBottomBarUserControl, MsMessage>(this, (r, m) => r.ShowMessage(m));
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private void ShowMessage(MsMessage msg)
    {
        // Messages for other windows are dropped. The main window's messages (id 0) are shown only
        // when this bar's id is 0.
        if (msg.ClientWindowId != ClientWindowId) return;

        var style = Ioc.Default.GetService<UIStyleSettingsViewModel>();
        AlertMessage.Text = msg.Header;
        // Without the style settings service the text still changes, but the bar keeps whatever
        // colours it had before.
        if (style != null)
        {
            // Error and Exception share colours. Every other status falls through to the info
            // colours.
            var (foreground, background) = msg.Status switch
            {
                MsMessageStatus.Success => (style.SuccessForegroundColor, style.SuccessBackgroundColor),
                MsMessageStatus.Warning => (style.WarningForegroundColor, style.WarningBackgroundColor),
                MsMessageStatus.Error or MsMessageStatus.Exception => (style.ErrorForegroundColor, style.ErrorBackgroundColor),
                _ => (style.InfoForegroundColor, style.InfoBackgroundColor)
            };
            AlertMessage.Foreground = new SolidColorBrush(foreground.Color);
            AlertBar.Background = new SolidColorBrush(background.Color);
        }

        // Full opacity for five seconds, then a one-second fade, as AlertLowerBarStoryboard does.
        var fade = new DoubleAnimationUsingKeyFrames { Duration = TimeSpan.FromSeconds(6) };
        // The discrete key frame snaps back to full opacity, so a message arriving mid-fade is
        // fully visible at once.
        fade.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Zero)));
        fade.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5))));
        fade.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(6))));
        // Starting a new animation replaces the running one, so each message gets the full five
        // seconds.
        AlertBar.BeginAnimation(OpacityProperty, fade);
    }
}
