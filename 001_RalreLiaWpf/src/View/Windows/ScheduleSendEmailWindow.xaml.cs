using System;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.View.Windows;

namespace RalreLia.Wpf.View.Windows;

public partial class ScheduleSendEmailWindow : ProjectWindowBase
{
    public ScheduleSendEmailWindow()
    {
        InitializeComponent();
    }


    /// <summary>
    /// Reset refills every field, so a single window instance can be reopened for each email;
    /// sendNow turns both toggles off so the picker and hours box start disabled.
    /// </summary>
    public void Reset(string emailName, bool sendNow = false)
    {
        DialogResult = false;

        EmailNameBlock.Text = emailName;

        ScheduleEmail.IsChecked = !sendNow;
        ScheduleEmailDateTime.SelectedValue = DateTime.Now.AddMinutes(15);
        ScheduleEmailDateTime.SelectableDateStart = DateTime.Now.AddHours(-1);
        // Date drops the time of day, so the last selectable moment is midnight starting the
        // fourteenth day from now.
        ScheduleEmailDateTime.SelectableDateEnd = DateTime.Now.AddDays(14).Date;

        SpreadEmails.IsChecked = !sendNow;
        SpreadEmailsHours.Value = 1;
    }

    public DateTime? GetScheduleEmailDateTime()
    {
        if (ScheduleEmail.IsChecked != true) return null;

        return ScheduleEmailDateTime.SelectedValue;
    }

    public int GetSpreadEmailsHours()
    {
        if (SpreadEmails.IsChecked != true) return 0;

        // The spinner allows no fraction, so the cast loses nothing; an empty value reads as 0
        // hours.
        return (int)(SpreadEmailsHours.Value ?? 0);
    }

    public bool IsJitParsing() => false;

    public int GetDuplicationLookBack() => 0;


    private void Send_Click(object sender, EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
