using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.Extensions;

/// <summary>
/// Runs tasks from commands and event handlers without awaiting them. The busy indicators passed in
/// are shown while the task runs, and a failure is logged and shown to the user as an error
/// message instead of being lost, so the returned tasks never fault.
/// </summary>
public static class TaskUtilities
{
    public static Task FireAndForgetAsync(this Task task, ObservableIsBusy isBusy, string busyContent = "Busy", bool continueOnCapturedContext = true)
    {
        return FireAndAwaitAsync(task, continueOnCapturedContext, busyContent, isBusy);
    }

    public static Task FireAndForgetAsync(this Task task, ObservableIsBusy isBusy, ObservableIsBusy isBusy2, string busyContent = "Busy", bool continueOnCapturedContext = true)
    {
        return FireAndAwaitAsync(task, continueOnCapturedContext, busyContent, isBusy, isBusy2);
    }

    public static Task FireAndAwaitAsync(Task task, ObservableIsBusy isBusy, string busyContent = "Busy")
    {
        return FireAndAwaitAsync(task, true, busyContent, isBusy);
    }

    /// <summary>
    /// Awaits the task and handles its failure, so "_ = task.FireAndForgetSafeAsync()" never leaves
    /// an unobserved exception.
    /// </summary>
    public static async Task FireAndForgetSafeAsync(this Task task)
    {
        try
        {
            await task;
        }
        catch (Exception ex)
        {
            ReportException(ex);
        }
    }

    /// <summary>
    /// The path of the running RalreLia executable, used to start a second client for shortcuts and
    /// jump list tasks.
    /// </summary>
    public static string GetRalreLiaExePath()
    {
        return Environment.ProcessPath ?? Process.GetCurrentProcess().MainModule!.FileName;
    }

    private static async Task FireAndAwaitAsync(Task task, bool continueOnCapturedContext, string busyContent, params ObservableIsBusy[] busyIndicators)
    {
        foreach (var isBusy in busyIndicators)
        {
            if (isBusy == null) continue;
            isBusy.BusyContent = busyContent;
            isBusy.IsBusy = true;
        }

        try
        {
            await task.ConfigureAwait(continueOnCapturedContext);
        }
        catch (Exception ex)
        {
            ReportException(ex);
        }
        finally
        {
            foreach (var isBusy in busyIndicators)
            {
                if (isBusy != null) isBusy.IsBusy = false;
            }
        }
    }

    private static void ReportException(Exception ex)
    {
        Ioc.Default.GetService<MainViewModel>()?.Api?.LogException(ex, "TaskUtilities");
        WeakReferenceMessenger.Default.Send(new MsMessage(ex.Message, MsMessageStatus.Error));
    }
}
