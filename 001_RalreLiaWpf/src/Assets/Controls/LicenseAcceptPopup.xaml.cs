using System;
using System.Windows;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// Asks the user to accept the licence: the dialog result is true only when Accept is clicked.
/// In view mode it only shows the licence and closes.
/// </summary>
public partial class LicenseAcceptPopup : ProjectWindowBase
{
    public LicenseAcceptPopup()
    {
        InitializeComponent();
    }

    public void ViewMode()
    {
        AcceptButton.Visibility = Visibility.Collapsed;
        DeclineButton.LabelPt1 = "Close";
    }

    private void Accept_Click(object sender, EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Decline_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
