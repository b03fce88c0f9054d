namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningBlueprintColumnsPanel.xaml
    /// </summary>
    public partial class DataMiningBlueprintColumnsPanel
    {
        public DataMiningBlueprintColumnsPanel()
        {
            InitializeComponent();
        }
    }
}
