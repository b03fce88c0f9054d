/*
 * Collects a user's name, email and three subscription choices, prefilled by Setup, and sends them
 * as a newsletter sign-up. The click handler starts SignUpTask without awaiting it. That task gets
 * MainViewModel from the IoC container and requires at least one choice. It then builds a
 * NewsletterSignUp with a decrypted customer id, serializes and encrypts it, posts it through the
 * view model's API and shows the result in a message box.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Assets.Miscellaneous;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
///     Interaction logic for AnnouncementWindow.xaml
/// </summary>
public partial class AnnouncementWindow
{
    public AnnouncementWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Checks tips and newsletter by default but does not touch Events; call before showing the
    /// window so the fields are filled.
    /// </summary>
    public void Setup(UserAccount userAccount)
    {
        TipsAndTricks.IsChecked = true;
        Newsletter.IsChecked = true;
        FirstName.Text = userAccount.FirstName;
        LastName.Text = userAccount.LastName;
        Email1.Text = userAccount.Email;
    }

    private void SignUp_Click(object sender, RoutedEventArgs e)
    {
        // The task is discarded so the UI handler returns at once while the sign-up runs.
        _ = SignUpTask().FireAndForgetSafeAsync();
    }

    private async Task SignUpTask()
    {
        var mainView = Ioc.Default.GetService<MainViewModel>();
        // Without a registered MainViewModel the sign-up silently does nothing.
        if (mainView is null) return;

        // Null (indeterminate) checkboxes count as not subscribed.
        var signedUpForTipAndTricks = TipsAndTricks.IsChecked.GetValueOrDefault();
        var signedUpForNewsletter = Newsletter.IsChecked.GetValueOrDefault();
        var signedUpForEvents = Events.IsChecked.GetValueOrDefault();

        if (!signedUpForTipAndTricks && !signedUpForNewsletter && !signedUpForEvents)
        {
            MessageBox.Show("Please select the Newsletter(s) to subscribe to");
            return;
        }

        var newsletterSignUp = new NewsletterSignUp
        {
            FirstName = FirstName.Text,
            LastName = LastName.Text,
            EmailAddress1 = Email1.Text,
            SubNewsletter = signedUpForNewsletter,
            SubTipsTricks = signedUpForTipAndTricks,
            SubEvents = signedUpForEvents,
            CustomerId = StringCipher.Decrypt(mainView.ProjectConfig.Project.CustomerId, "CLIENT_PASSWORD_PLACEHOLDER")
        };
        
        var newsletterSignUpJson = JsonConvert.SerializeObject(newsletterSignUp, Formatting.Indented);
        // The API receives the encrypted text rather than plain JSON.
        newsletterSignUpJson = StringCipher.Encrypt(newsletterSignUpJson, "MISCELLANEOUS_PASSWORD_PLACEHOLDER");
        var success = await mainView.Api.Miscellaneous.NewsletterSignUpAsync(newsletterSignUpJson, mainView.Api.ApiClient);

        MessageBox.Show(success
            ? "Thank you for signing up to our Newsletter."
            : "There was a problem signing you up, please try again later.");
    }
}
