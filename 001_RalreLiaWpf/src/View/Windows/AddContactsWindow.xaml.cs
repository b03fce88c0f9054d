/*
 * Window code-behind that builds its markup-defined layout and closes itself from a cancel
 * handler.
 */
using System;
using System.Windows;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

public partial class AddContactsWindow : ProjectWindowBase
{
    public AddContactsWindow()
    {
        // Must run first so named markup elements exist before any later use.
        InitializeComponent();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        Close();
    }
}
