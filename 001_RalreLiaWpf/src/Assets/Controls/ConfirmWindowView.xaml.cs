/*
 * Shows a modal question with either two or three buttons and turns the button pressed into a
 * nullable DialogResult: confirm gives true, reject gives false and cancel gives null. The caller
 * picks one of the two Load overloads before showing the window. Each overload resets the shared
 * controls, so one instance can be reused for different questions, and then styles the confirm
 * button by the requested FontButtonStyle.
 */
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace RalreLia.Wpf.Assets.Controls
{
    
    public partial class ConfirmWindowView : ProjectWindowBase
    {

        public ConfirmWindowView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Two-button form: the reject button is hidden, so the result starts as false and a button
        /// press leaves either true from confirm or null from cancel.
        /// </summary>
        public void Load(string header, string question, string okText, string cancelText, FontButtonStyle style)
        {
            DialogResult = false;
            ImSureChkBox.IsChecked = true;
            ImSureChkBox.Visibility = Visibility.Collapsed;
            Header = header;
            Question.Text = question;
            ConfirmButton.LabelPt1 = okText;
            RejectButton.Visibility = Visibility.Collapsed;
            // A null, empty or whitespace cancel label falls back to "Cancel", while the confirm
            // label is used exactly as given.
            CancelButton.LabelPt1 = string.IsNullOrWhiteSpace(cancelText) ? "Cancel" : cancelText;
            switch (style)
            {
                // Each style flag is set false and then true, so the final assignment is a change
                // from false whatever an earlier Load left behind.
                case FontButtonStyle.Primary:
                    ConfirmButton.IsPrimaryButton = false;
                    ConfirmButton.IsPrimaryButton = true;
                    break;
                case FontButtonStyle.Warning:
                    ConfirmButton.IsWarningButton = false;
                    ConfirmButton.IsWarningButton = true;
                    break;
                // Only the Delete style shows the sure checkbox, and it starts unchecked; the
                // other styles keep it collapsed and checked.
                case FontButtonStyle.Delete:
                    ImSureChkBox.IsChecked = false;
                    ImSureChkBox.Visibility = Visibility.Visible;
                    ConfirmButton.IsDeleteButton = false;
                    ConfirmButton.IsDeleteButton = true;
                    break;
            }
        }

        /// <summary>
        /// Three-button form: yes, no and cancel map to true, false and null, and the result starts
        /// as null.
        /// </summary>
        public void Load(string header, string question, string yesText, string noText, string cancelText, FontButtonStyle style)
        {
            DialogResult = null;
            ImSureChkBox.IsChecked = true;
            ImSureChkBox.Visibility = Visibility.Collapsed;
            Header = header;
            Question.Text = question;
            ConfirmButton.LabelPt1 = yesText;
            RejectButton.Visibility = Visibility.Visible;
            RejectButton.LabelPt1 = noText;
            CancelButton.LabelPt1 = string.IsNullOrWhiteSpace(cancelText) ? "Cancel" : cancelText;
            switch (style)
            {
                case FontButtonStyle.Primary:
                    ConfirmButton.IsPrimaryButton = false;
                    ConfirmButton.IsPrimaryButton = true;
                    break;

                case FontButtonStyle.Warning:
                    ConfirmButton.IsWarningButton = false;
                    ConfirmButton.IsWarningButton = true;
                    break;

                case FontButtonStyle.Delete:
                    ImSureChkBox.IsChecked = false;
                    ImSureChkBox.Visibility = Visibility.Visible;
                    ConfirmButton.IsDeleteButton = false;
                    ConfirmButton.IsDeleteButton = true;
                    break;
            }
        }

        

        private void OK_Click(object sender, EventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Reject_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = null;
            Close();
        }

        
    }
}
