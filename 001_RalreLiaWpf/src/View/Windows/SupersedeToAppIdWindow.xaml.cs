/*
 * Picks the application to supersede to. The user enters an id, Check looks it up through the API
 * and shows its title, and Supersede repeats that check before closing with a true result. The
 * caller then reads AppId and ReloadGrid, and Reset prepares the window for reuse.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Interaction logic for SupersedeToAppIdWindow.xaml
/// </summary>
public partial class SupersedeToAppIdWindow : ProjectWindowBase
{
   private readonly Api.Api _api;

   public int AppId { get; set; }
   public bool ReloadGrid { get; set; }

   public SupersedeToAppIdWindow(Api.Api api)
   {
      InitializeComponent();

      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      _api = api;
      DialogResult = false;
   }

   public void Reset(bool reloadGrid)
   {
      DialogResult = false;
      AppIdPicker.Value = null;
      AppNameTxt.Text = "";
      ReloadGridCkbx.IsChecked = reloadGrid;
   }

   private void Cancel_Click(object sender, EventArgs e)
   {
      DialogResult = false;
      Close();
   }

   private void Supersede_Click(object sender, EventArgs e)
   {
      // The click handler cannot await, so the lookup is started without awaiting, and the window
      // closes from inside that task.
      TaskUtilities.FireAndForgetSafeAsync(SupersedeAppTask());
   }

   private async Task SupersedeAppTask()
   {
      var response = await CheckAppTask();

      // An invalid id leaves the window open, showing the 'Invalid' text that the check wrote.
      if (!response)
      {
         return;
      }

      if (int.TryParse(AppIdPicker.Value.ToString(), out int appId))
      {
         AppId = appId;
      }
      else
      {
         AppId = 0;
      }

      ReloadGrid = ReloadGridCkbx.IsChecked.GetValueOrDefault();

      DialogResult = true;
      Close();
   }

   private void Check_Click(object sender, EventArgs e)
   {
      TaskUtilities.FireAndForgetSafeAsync(CheckAppTask());
   }

   private async Task<bool> CheckAppTask()
   {
      var projectConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
      // The Applications module's id label names the field in the error text.
      var appIdLabel = projectConfig.Core[(int)ModuleType.Applications].IdLabel;

      if (int.TryParse(AppIdPicker.Value.ToString(), out int appId))
      {
         try
         {
            var app = await _api.Applications.Crud.GetByIdAsync(appId);
            // A null app or one with Id 0 counts as not found, and only a real match shows its
            // title and returns true.
            AppNameTxt.Text = (app == null || app.Id == 0) ? "Invalid " + appIdLabel : app.GetTitle(projectConfig.Project);
            return app != null && app.Id != 0;
         }
         catch (Exception)
         {
            AppNameTxt.Text = "Invalid " + appIdLabel;
         }
      }
      else
      {
         AppNameTxt.Text = "Invalid " + appIdLabel;
      }

      return false;
   }
}
