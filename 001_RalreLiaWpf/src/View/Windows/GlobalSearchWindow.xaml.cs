using System;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Project.Common;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Searches all modules of the project (Common.GlobalSearchAsync) and returns the picked item. As
/// in the main window's search box, a search runs one second after the last keystroke, and only
/// for 3 or more characters.
/// </summary>
public partial class GlobalSearchWindow : ProjectWindowBase
{
    private readonly DispatcherTimer _searchTimer = new() { Interval = TimeSpan.FromSeconds(1) };

    public GlobalSearchWindow()
    {
        InitializeComponent();
        _searchTimer.Tick += SearchTimer_Tick;
    }

    private int _otherProjectId;

    /// <summary>
    /// Clears the previous search, so the reused window opens empty. A non-zero otherProjectId
    /// searches that project instead of this one.
    /// </summary>
    public void Reset(int otherProjectId = 0)
    {
        _otherProjectId = otherProjectId;
        _searchTimer.Stop();
        SearchText.Text = "";
        Results.ItemsSource = null;
    }

    public GlobalSearchViewDto GetSelectedItem()
    {
        return Results.SelectedItem as GlobalSearchViewDto;
    }

    private void SearchText_OnTextChanged(object sender, EventArgs e)
    {
        _searchTimer.Stop();
        _searchTimer.Start();
    }

    private async void SearchTimer_Tick(object sender, EventArgs e)
    {
        _searchTimer.Stop();
        var searchText = SearchText.Text;
        if (searchText.Length < 3)
        {
            Results.ItemsSource = null;
            return;
        }

        var result = await Ioc.Default.GetService<MainViewModel>().Api.Common.GlobalSearchAsync(searchText, _otherProjectId);
        // A newer search has started while this one ran.
        if (result == null || SearchText.Text != result.SearchText)
            return;

        var view = new ListCollectionView(result.Results);
        view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(GlobalSearchViewDto.Module)));
        Results.ItemsSource = view;
    }

    private void Open_Click(object sender, EventArgs e)
    {
        if (GetSelectedItem() == null) return;
        DialogResult = true;
        Close();
    }

    private void Results_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        Open_Click(sender, e);
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
