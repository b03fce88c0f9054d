namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningExpressionColumnsPanel.xaml
    /// </summary>
    public partial class DataMiningExpressionColumnsPanel
    {
        public DataMiningExpressionColumnsPanel()
        {
            InitializeComponent();
        }
    }
}
