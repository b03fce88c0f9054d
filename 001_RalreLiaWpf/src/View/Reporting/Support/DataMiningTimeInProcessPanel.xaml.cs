namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningTimeInProcessPanel.xaml
    /// </summary>
    public partial class DataMiningTimeInProcessPanel
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public DataMiningTimeInProcessPanel()
        {
            InitializeComponent();
        }
    }
}
