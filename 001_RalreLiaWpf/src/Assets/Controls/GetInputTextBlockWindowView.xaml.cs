/*
 * A modal prompt for a single text value. The caller sets it up with
 * InitialiseWindowAndInputControl and SetupDialogString and then shows it. On a true dialog
 * result, the caller reads the text box, and IsAltClick tells which of the two confirm buttons
 * closed it. Cancel closes the window with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls;

public partial class GetInputTextBlockWindowView
{
    public bool IsAltClick { get; set; }

    public GetInputTextBlockWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The confirm label falls back to "OK" when the text is null, empty or whitespace. The
    /// alternative button stays collapsed unless its text is non-blank. Wrapping is off and the
    /// scrollbars are automatic, so long input scrolls instead of wrapping.
    /// </summary>
    public void InitialiseWindowAndInputControl(string header, string question, string confirmButtonText = "", string altConfirmButtonText = "")
    {
        Header = header;
        QuestionTitle.Text = question;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        DialogResult = false;

        AltInputButton.Visibility = Visibility.Collapsed;
        Cancel.Visibility = Visibility.Visible;
        ConfirmButton.LabelPt1 = !string.IsNullOrWhiteSpace(confirmButtonText) ? confirmButtonText : "OK";
        if (!string.IsNullOrWhiteSpace(altConfirmButtonText))
        {
            AltInputButton.Visibility = Visibility.Visible;
            AltInputButton.LabelPt1 = altConfirmButtonText;
        }

        TextBox.TextWrapping = TextWrapping.NoWrap;
        TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        TextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
    }

    public void SetupDialogString(string initialValue, string watermark = "")
    {
        TextBox.WatermarkContent = watermark;
        TextBox.Text = initialValue;
        TextBox.Focus();
    }

    /// <summary>
    /// IsAltClick is reset on each confirm, so a value left from an earlier use of the window
    /// cannot leak through.
    /// </summary>
    private void SaveInputClick(object sender, EventArgs e)
    {
        IsAltClick = false;
        DialogResult = true;
        Close();
    }

    private void AltInputClick(object sender, EventArgs e)
    {
        IsAltClick = true;
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
