/*
 * Dialog window that asks the server for a login token for a user name, a password and an optional
 * expiry date, and shows the returned token. Reset clears the inputs and the last token so one
 * instance can be reused.
 */
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class AccountAdminCreateLoginToken : INotifyPropertyChanged
{

    private readonly Api.Api _api;

    public AccountAdminCreateLoginToken(Api.Api api)
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        _api = api;
    }

    /// <summary>
    /// Reset the window
    /// </summary>
    public void Reset()
    {
        DialogResult = false;
        UserName.Text = "";
        Password.Text = "";
        Password.Password = "";
        ExpiryDate.SelectedValue = null;
        TokenText.Text = "";

    }

    private void CreateToken_Click(object? sender, EventArgs e)
    {

        // Values are read on the UI thread before the call starts; the click returns at once and
        // the request runs without being awaited.
        var username = UserName.Text;
        var password = Password.Password;
        var expiryDate = ExpiryDate.SelectedValue; 

        
        //Async
        TaskUtilities.FireAndForgetSafeAsync(TryToCreateLoginToken(username, password, expiryDate));
    }

    private async Task TryToCreateLoginToken(string username, string password, DateTime? expiryDate)
    {
        try
        {
            // On any exception, TokenText keeps its old text and an error message is sent through
            // the default messenger instead of throwing.
            TokenText.Text = await _api.Project.Accounts.CreateLoginTokenAsync(username, password, expiryDate);
        }
        catch (Exception)
        {

            WeakReferenceMessenger.Default.Send(new MsMessage("Could not create token, check User/Pass", MsMessageStatus.Error, 0));
        }
    }

    private void Cancel_Click(object? sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }

    #region Property Changed

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new(propertyName));

    #endregion Property Changed
}
