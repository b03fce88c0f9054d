/*
 * Collects a search list and a search mode for a grid. The caller runs Load, shows the window, and
 * on a true dialog result reads the ids, names, raw text and mode that Search_Click set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Interaction logic for SearchGridByWindow.xaml
/// </summary>
public partial class SearchGridByWindow : ProjectWindowBase
{
   public SearchByMode SearchByMode { get; set; }
   public List<int> SearchIds { get; set; }
   public List<string> SearchNames { get; set; }
   public string SearchString { get; set; }

   public SearchGridByWindow()
   {
      InitializeComponent();
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
   }

   public void Load(string searchBy, string watermark, string prePopulateSearch)
   {
      DialogResult = false;

      SearchBy.Text = searchBy;
      SearchItems.Text = "";
      SearchItems.WatermarkContent = watermark;

      if (!string.IsNullOrWhiteSpace(prePopulateSearch))
      {
         SearchItems.Text = prePopulateSearch;
      }
      
      // The lists are created only here, so Load must run before Search_Click adds to them.
      SearchIds = [];
      SearchNames = [];
   }

   private void Cancel_Click(object sender, EventArgs e)
   {
      DialogResult = false;
      Close();
   }

   private void Search_Click(object sender, EventArgs e)
   {
      // Commas, spaces, tabs and line breaks all separate items, so '12, abc 7' gives 12, abc and
      // 7.
      var stringList = SearchItems.Text.Split([",", " ", "\t", "\r", "\n"], StringSplitOptions.RemoveEmptyEntries).ToList();
      
      foreach (var search in stringList)
      {
         SearchNames.Add(search.TrimSafe());

         // Each token is kept as a name, and only numeric ones also become ids, here 12 and 7.
         if (int.TryParse(search.TrimSafe(), out var id))
         {
            SearchIds.Add(id);
         }
      }

      // Later checks override earlier ones, so if several options were checked AddTo would win,
      // then Exclude, then Common; with none checked the mode stays Basic.
      SearchByMode = SearchByMode.Basic;
      if (CommonToOption.IsChecked.GetValueOrDefault())
      {
         SearchByMode = SearchByMode.Common;
      }
      if(ExcludeFromOption.IsChecked.GetValueOrDefault())
      {
         SearchByMode = SearchByMode.Exclude;
      }
      if (AddToOption.IsChecked.GetValueOrDefault())
      {
         SearchByMode = SearchByMode.AddTo;
      }

      SearchString = SearchItems.Text.TrimSafe();

      DialogResult = true;
      Close();
   }
}
