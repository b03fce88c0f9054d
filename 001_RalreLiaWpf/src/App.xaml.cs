using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api.Helpers;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.Project.Messages.SharedMessages;
using RalreLia.Wpf.ViewModel;
using System.Windows;
using Velopack;

namespace RalreLia.Wpf
{
    /// <summary>
    /// The program's start: applies the client policy, then shows the main window with the login
    /// view in it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Velopack handles its install hooks first, as it needs before any UpdateManager is made.
            VelopackApp.Build().Run();
            base.OnStartup(e);

            // MainWindow reads the arguments back when it builds the jump list.
            Properties["Args"] = e.Args;

            // The policy must be in place before MainViewModel is first resolved below.
            ClientPolicy.ApplyFilePolicy();
            ClientPolicy.ApplyArgsPolicy(e.Args);

            var locator = (ViewModelLocator)Resources["Locator"];
            var mainWindow = new MainWindow { DataContext = locator.Main };
            MainWindow = mainWindow;

            // MainWindow creates the login view on Loaded; a logged-out event then shows it.
            mainWindow.Loaded += (_, _) => WeakReferenceMessenger.Default.Send(new LoginEvent(false));
            mainWindow.Show();

            var shortcutFile = e.Args.FirstOrDefault(a => a.Contains("MgmtStu", StringComparison.OrdinalIgnoreCase));
            if (shortcutFile != null)
            {
                WeakReferenceMessenger.Default.Send(new CmdLineArgMsg(shortcutFile));
            }
        }
    }
}
