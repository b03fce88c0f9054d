/*
 * Base RadWindow for project windows: each instance is owned by the main window, shown in the
 * taskbar with the VisualStudio2013 theme, gets Ctrl+P for the global search popup when a
 * MainViewModel resolves, and draws a random WindowId. It closes itself when a CloseWindowsMsg on
 * the weak messenger carries that id. On close it refocuses the main window, broadcasts reload
 * messages for a non-empty callback id and drops its messenger registrations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using CommunityToolkit.Mvvm.Messaging;

namespace RalreLia.Wpf.Assets.Controls;

public class ProjectWindowBase : 
    RadWindow
{

    /// <summary>
    /// Drawn from 10000 to 9999998, as Random.Next excludes its upper bound; two windows can draw
    /// the same value.
    /// </summary>
    protected internal int WindowId;
    /// <summary>
    /// Sent in ReloadTaskMsg and ReloadContactMsg when the window closes; null or Guid.Empty sends
    /// nothing.
    /// </summary>
    protected internal Guid? CallbackId;

    public ProjectWindowBase(BindingBase titleBinding = null, Guid? callbackId = null)
    {
        Owner = (ContentControl)Application.Current.MainWindow;
        WindowState = WindowState.Normal;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        WindowId = new Random().Next(10000, 9999999);
        CallbackId = callbackId;

        // The handler gets the window back as r and captures nothing, so the weak registration
        // does not keep the window alive.
        WeakReferenceMessenger.Default.Register<ProjectWindowBase, CloseWindowsMsg>(this, (r, m) =>
        {
            r.OnCloseWindowsMsg(m);
        });

        this.PreviewClosed += OnPreviewClosed;
        this.Closed += Window_Closed;

        RadWindowInteropHelper.SetShowInTaskbar(this, true);
        if (titleBinding != null)
        {
            BindingOperations.SetBinding(this, RadWindowInteropHelper.TitleProperty, titleBinding);
        }
        StyleManager.SetTheme(this, new VisualStudio2013Theme());

        RelayCommand? cmd = Ioc.Default.GetService<MainViewModel>()?.GlobalSearchPopupCommand;
        if (cmd != null)
        {
            InputBinding kb = new KeyBinding(cmd, Key.P, ModifierKeys.Control);
            InputBindings.Add(kb);
        }
        BringToFront();
    }

    /// <summary>
    /// Same setup minus title binding and callback id, and without a PreviewClosed subscription, so
    /// LastChanceSaveCheck never runs for windows built this way.
    /// </summary>
    public ProjectWindowBase()
    {
        Owner = (ContentControl)Application.Current.MainWindow;
        WindowState = WindowState.Normal;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        WindowId = new Random().Next(10000, 9999999);
        CallbackId = null;

        WeakReferenceMessenger.Default.Register<ProjectWindowBase, CloseWindowsMsg>(this, (r, m) =>
        {
            r.OnCloseWindowsMsg(m);
        });
            
        this.Closed += Window_Closed;

        RadWindowInteropHelper.SetShowInTaskbar(this, true);
        StyleManager.SetTheme(this, new VisualStudio2013Theme());

        RelayCommand? cmd = Ioc.Default.GetService<MainViewModel>()?.GlobalSearchPopupCommand;
        if (cmd != null)
        {
            InputBinding kb = new KeyBinding(cmd, Key.P, ModifierKeys.Control);
            InputBindings.Add(kb);
        }
        BringToFront();
    }

    private void OnCloseWindowsMsg(CloseWindowsMsg obj)
    {
        if (obj.WindowId == WindowId)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Gives a details view model one last check for unsaved changes before closing; other data
    /// contexts skip it.
    /// </summary>
    private void OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        if (DataContext is IDetailsObservableObject viewModel)
        {
            viewModel.LastChanceSaveCheck();
        }
    }

    private void Window_Closed(object? sender, WindowClosedEventArgs e)
    {
        if (System.Windows.Application.Current.MainWindow != null)
        {
            System.Windows.Application.Current.MainWindow.Focus();
        }
        if (CallbackId != null && CallbackId != Guid.Empty)
        {
            WeakReferenceMessenger.Default.Send(new ReloadTaskMsg(CallbackId.Value));
            WeakReferenceMessenger.Default.Send(new ReloadContactMsg(CallbackId.Value));
        }
        // With the handler and all registrations removed, a closed window no longer reacts to
        // CloseWindowsMsg.
        this.Closed -= Window_Closed;
            
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
