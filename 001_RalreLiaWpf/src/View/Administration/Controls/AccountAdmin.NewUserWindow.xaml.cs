/*
 * Dialog window used both to create a user account and to edit one. Reset prepares an empty
 * account in AddNew mode, and Edit copies an AdmUserAccount's fields into a fresh account in
 * UpdateExisting mode. After the account is tidied and its required fields are checked, _mode
 * decides which server call CreateUser_Click makes. A successful call closes the window with
 * DialogResult true, while a failed call or check keeps it open and shows the message in
 * StatusMsg.
 */
using RalreLia.Shared.Project.Account;
using RalreLia.Wpf.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class AccountAdminNewUserWindow : INotifyPropertyChanged
{

    private readonly Api.Api _api;

    public bool SendWelcomeEmail
    {
        get => _sendWelcomeEmail;
        set { _sendWelcomeEmail = value; OnPropertyChanged(); }
    }

    public NewOrEditUserAccount NewUserAccount
    {
        get => _newUserAccount;
        set { _newUserAccount = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Holds AddNew or UpdateExisting; while it is still empty, neither Reset nor Edit has run, and
    /// a valid save click sends nothing.
    /// </summary>
    private string _mode = "";
    private NewOrEditUserAccount _newUserAccount = null;
    /// <summary>
    /// Defaults to sending a welcome email; Edit switches it off, and Reset does not switch it back
    /// on.
    /// </summary>
    private bool _sendWelcomeEmail = true;

    public AccountAdminNewUserWindow(Api.Api api)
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
        _mode = "AddNew";
        SaveButton.LabelPt1 = "Create User";
        StatusMsg.Text = "";

        NewUserAccount = new NewOrEditUserAccount();

    }


    /// <summary>
    /// Reset and fill with details to edit
    /// </summary>
    public void Edit(AdmUserAccount admUserAccount)
    {
        DialogResult = false;
        _mode = "UpdateExisting";
        SaveButton.LabelPt1 = "Update User";

        // A new object is built rather than holding admUserAccount, so typing in the dialog does
        // not change the passed account.
        NewUserAccount = new NewOrEditUserAccount()
        {
            UserId = admUserAccount.UserId,
            UserName = admUserAccount.UserName,
            Domain = admUserAccount.Domain,
            UserAdSid = admUserAccount.UserAdSid,
            UserAzObjectId = admUserAccount.UserAzObjectId,
            FirstName = admUserAccount.FirstName,
            LastName = admUserAccount.LastName,
            Email = admUserAccount.Email,
            Notes = admUserAccount.Notes,
            UseAdGroupsForRoles = admUserAccount.UseAdGroupsForRoles
        };

        SendWelcomeEmail = false;

    }

    private NewOrEditUserAccount GetNewUserAccount()
    {
        // Tidy runs on the bound instance itself, so its changes stay on NewUserAccount as well as
        // in the returned value.
        NewUserAccount.Tidy();
        
        return NewUserAccount;
    }

    private void CreateUser_Click(object? sender, EventArgs e)
    {
        StatusMsg.Text = "";

        //Check
        var newAcctn = GetNewUserAccount();
        
        //Fields
        if (!newAcctn.RequiredFieldCheck())
        {
            StatusMsg.Text = newAcctn.StatusMsg;

            return;
        }

        //New user
        if (_mode == "AddNew")
        {
            TaskUtilities.FireAndForgetSafeAsync(TryToCreateUser(newAcctn));
        }

        //Update user
        if (_mode == "UpdateExisting")
        {
            TaskUtilities.FireAndForgetSafeAsync(TryToUpdateUser(newAcctn));
        }
    }

    private async Task TryToCreateUser(NewOrEditUserAccount newUserAccount)
    {
        // SendWelcomeEmail is passed on both create and update; the create response reports
        // failure through IsSuccess and StatusMsg.
        var response = await _api.Project.Accounts.CreateAsync(newUserAccount, SendWelcomeEmail);
        //Return any error from the server
        if (!response.IsSuccess)
        {
            StatusMsg.Text = response.StatusMsg;
            return;
        }

        DialogResult = true;
        Close();
    }

    private async Task TryToUpdateUser(NewOrEditUserAccount newUserAccount)
    {
        // The update response has a different shape: success comes from an IsSuccess() method and
        // the message from Content.
        var response = await _api.Project.Accounts.UpdateAsync(newUserAccount, SendWelcomeEmail);
        //Return any error from the server
        if (!response.IsSuccess())
        {
            StatusMsg.Text = response.Content;
            return;
        }

        DialogResult = true;
        Close();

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
