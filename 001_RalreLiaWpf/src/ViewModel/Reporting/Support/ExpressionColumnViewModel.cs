using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Wpf.ViewModel.Reporting.Support
{
    /// <summary>
    /// State of the custom column expressions panel: the expression, web button and colour rule
    /// columns of the report, and the result columns they can refer to.
    /// </summary>
    public class ExpressionColumnViewModel : ObservableObject
    {
        private List<DataminingReportResult.ColumnInfo> _reportColumns = new();

        public event EventHandler? OnClosePanel;

        public ExpressionColumnViewModel()
        {
            ClosePanelCommand = new RelayCommand(ClosePanel);
        }

        public ObservableCollection<ExpressionColumn> ExpressionColumns { get; } = new();
        public ObservableCollection<WebButtonColumn> WebButtonColumns { get; } = new();
        public ObservableCollection<ColorStyleRuleColumn> ColorStyleRuleColumns { get; } = new();

        /// <summary>
        /// The columns of the last result, offered when writing an expression.
        /// </summary>
        public List<DataminingReportResult.ColumnInfo> ReportColumns
        {
            get => _reportColumns;
            private set => SetProperty(ref _reportColumns, value);
        }

        public void SetReportColumns(List<DataminingReportResult.ColumnInfo> columns)
        {
            ReportColumns = columns;
        }

        /// <summary>
        /// Drops every column, so none is carried into the next report.
        /// </summary>
        public void Reset()
        {
            ExpressionColumns.Clear();
            WebButtonColumns.Clear();
            ColorStyleRuleColumns.Clear();
        }

        public RelayCommand ClosePanelCommand { get; }

        public void ClosePanel()
        {
            OnClosePanel?.Invoke(this, EventArgs.Empty);
        }
    }
}
