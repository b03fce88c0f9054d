/*
 * Turns a multi-line text value into an editable grid and turns the grid back into text: each line
 * is a row, and its '|'-separated fields fill the row's Col1, Col2, … properties. The constructor
 * builds the columns from the field's options before it loads the rows. `_settingTableRows` is the
 * grid's bound source and holds the shared state that the reorder, delete and add handlers change.
 * `GetData` writes the rows back as lines using the column count recorded by `BuildGridColumns`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RalreLia.Shared;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.Project.CustomForms
{
	public partial class CustomFormSettingTable : UserControl
	{
		/// <summary>
		/// Set from the number of configured columns, so `GetData` asks each row for exactly that
		/// many fields.
		/// </summary>
		private int _numOfColumns = 0;
		private readonly System.Collections.ObjectModel.ObservableCollection<SettingTableRow> _settingTableRows;

		public CustomFormSettingTable(CustomFieldClientConfig field)
		{
			InitializeComponent();

			// The collection is bound once, and every handler edits it in place so the grid
			// follows each change.
			_settingTableRows = [];
			SettingsTableGridView.ItemsSource = _settingTableRows;

			BuildGridColumns(field);
			FillGridData(field);

			// With NoScroll set, the grid has no height limit; otherwise it is capped at 250 and
			// scrolls.
			SettingsTableGridView.MaxHeight = field.GetBoolOption("NoScroll") ? double.PositiveInfinity : 250;
		}

		private void FillGridData(CustomFieldClientConfig field)
		{
			_settingTableRows.Clear();
			// Saved text is used first, then the default. Empty entries are removed, so blank
			// lines make no rows: "a|b\r\n\r\nc" gives two rows.
			var lines = (field.FieldValue ?? field.DefaultValue ?? "").Split(new[] { "\n", "\r", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
			int rowIndex = 0;
			foreach (var i in lines)
			{
				rowIndex++;
				// Row ids start at 1 and follow line order.
				var row = new SettingTableRow(rowIndex);
				var spl = i.Split('|').ToList();
				int splitIndex = 0;
				foreach (var j in spl)
				{
					splitIndex++;
					// For "x|y|z", Col1 is "x", Col2 is "y" and Col3 is "z".
					row.SetPropValue($"Col{splitIndex}", j);
				}
				_settingTableRows.Add(row);
			}
		}

		private void BuildGridColumns(CustomFieldClientConfig field)
		{
			var availableColumns = field.GetListOptions("Columns");
			var readOnlyColumns = field.GetListOptions("ReadOnly");
			var disableDelete = field.GetBoolOption("DisableDelete");
			var disableAdd = field.GetBoolOption("DisableAdd");
			// An option "Combo-Status" gives "status", which is matched against column names
			// ignoring case; its list comes from the "Combo-" option for that column.
			var combos = field.GetAvailableOptions().Where(x => x.StartsWith("Combo-", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Substring(6).ToLower()).ToList();
			var checkboxies = field.GetAvailableOptions().Where(x => x.StartsWith("Checkbox-", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Substring(9).ToLower()).ToList();

			var colIndex = 0;
			foreach (var i in availableColumns)
			{
				colIndex++;
				if (combos.Contains(i.ToLower()))
				{
					var newcol = new GridViewComboBoxColumn {Header = i, DataMemberBinding = new Binding($"Col{colIndex}"), MinWidth = 100, ItemsSource = field.GetListOptions("Combo-" + i), Width = new GridViewLength(1, GridViewLengthUnitType.Star), IsReadOnly = readOnlyColumns.Contains(i, StringComparer.CurrentCultureIgnoreCase)};
					SettingsTableGridView.Columns.Add(newcol);
				}
				else if (checkboxies.Contains(i.ToLower()))
				{
					var newcol = new GridViewCheckBoxColumn {Header = i, DataMemberBinding = new Binding($"Col{colIndex}"), IsThreeState = false, Width = new GridViewLength(1, GridViewLengthUnitType.Auto), IsReadOnly = readOnlyColumns.Contains(i, StringComparer.CurrentCultureIgnoreCase)};
					SettingsTableGridView.Columns.Add(newcol);
				}
				else
				{
					var newcol = new GridViewDataColumn {Header = i, DataMemberBinding = new Binding($"Col{colIndex}"), MinWidth = 100, Width = new GridViewLength(1, GridViewLengthUnitType.Star), IsReadOnly = readOnlyColumns.Contains(i, StringComparer.CurrentCultureIgnoreCase)};
					SettingsTableGridView.Columns.Add(newcol);
				}
			}

			// The Edit column is taken out and added back so it comes after the generated columns.
			// It is dropped when DisableDelete is set.
			var editButtonDef = SettingsTableGridView.Columns["Edit"];
			SettingsTableGridView.Columns.Remove(editButtonDef);
			if (!disableDelete)
				SettingsTableGridView.Columns.Add(editButtonDef);

			if (disableAdd)
			{
				SettingsTableGridView.NewRowPosition = GridViewNewRowPosition.None;
				AddNewSettingButton.Visibility = Visibility.Collapsed;
			}

			_numOfColumns = colIndex;
		}

		public string GetData()
		{
			var rval = "";
			foreach (var row in _settingTableRows)
			{
				// Rows whose joined data is blank are skipped, so empty rows are not saved.
				var data = row.GetDelimitedData(_numOfColumns);
				if (!String.IsNullOrWhiteSpace(data))
					rval += data + Environment.NewLine;
			}
			return rval.TrimSafe();
		}

		private void MoveUpButton_OnClick(object sender, EventArgs e)
		{
			var row = (SettingTableRow)((Assets.Controls.FontIconOnlyButton)sender).CommandParameter;
			var index = _settingTableRows.IndexOf(row);
			// The first row cannot move up.
			if (index == 0)
				return;
			_settingTableRows.Remove(row);
			_settingTableRows.Insert(index - 1, row);
		}

		private void MoveDownButton_OnClick(object sender, EventArgs e)
		{
			var row = (SettingTableRow)((Assets.Controls.FontIconOnlyButton)sender).CommandParameter;
			var index = _settingTableRows.IndexOf(row);
			// The last row cannot move down.
			if (index == _settingTableRows.Count - 1)
				return;
			_settingTableRows.Remove(row);
			_settingTableRows.Insert(index + 1, row);
		}

		private void DeleteButton_OnClick(object sender, EventArgs e)
		{
			var row = (SettingTableRow)((Assets.Controls.FontIconOnlyButton)sender).CommandParameter;
			_settingTableRows.Remove(row);
		}

		private void NewSetting_OnClick(object sender, RoutedEventArgs e)
		{
			// The new id is one more than the largest id, and the added 0 makes it 1 for an empty
			// table. With ids 1 and 3, it is 4.
			var maxRowId = _settingTableRows.Select(row => row.RowId).Concat(new []{0}).Max() + 1;
			_settingTableRows.Add(new SettingTableRow(maxRowId));
		}

		/// <summary>
		/// Commits an edit in progress when the pointer leaves, so `GetData` reads the typed value.
		/// </summary>
		private void GridView_MouseLeave(object sender, MouseEventArgs e)
		{
			((RadGridView)sender).CommitEdit();
		}
	}
}
