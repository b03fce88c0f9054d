/*
 * Builds a dialog centered on its owner and passes three separately created combo boxes to its
 * editable text control, each listing the same three keyword entries.
 */
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.Controls.PageDesigner
{
    public partial class TextWithKeywordsWindow : ProjectWindowBase
    {
        public TextWithKeywordsWindow()
        {
            // Must run first, because it creates the editableTextWithComboBox element from the
            // XAML that the calls below use.
            InitializeComponent();
            // This only centers the window if Owner is set before it is shown.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            var comboBox = new System.Windows.Controls.ComboBox();
            comboBox.Items.Add("AppVendor");
            comboBox.Items.Add("AppName");
            comboBox.Items.Add("AppVersion");
            editableTextWithComboBox.AddComboBoxToRichTextBox(comboBox);

            var comboBox2 = new System.Windows.Controls.ComboBox();
            comboBox2.Items.Add("AppVendor");
            comboBox2.Items.Add("AppName");
            comboBox2.Items.Add("AppVersion");
            editableTextWithComboBox.AddComboBoxToRichTextBox(comboBox2);

            var comboBox3 = new System.Windows.Controls.ComboBox();
            comboBox3.Items.Add("AppVendor");
            comboBox3.Items.Add("AppName");
            comboBox3.Items.Add("AppVersion");
            editableTextWithComboBox.AddComboBoxToRichTextBox(comboBox3);

        }
    }
}
