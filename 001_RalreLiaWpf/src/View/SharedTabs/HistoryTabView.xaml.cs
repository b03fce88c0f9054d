/*
 * Exposes two boolean modes that collapse parts of a history view. Each mode's callback collapses
 * its controls only when the mode is set to true. Setting it back to false does not show them
 * again, and the false default never invokes the callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.View.SharedTabs;

/// <summary>
/// Interaction logic for HistoryTabView.xaml
/// </summary>
public partial class HistoryTabView : UserControl
{
	public static readonly DependencyProperty ContactHistoryModeProperty =
		DependencyProperty.Register(nameof(ContactHistoryMode),
			typeof(bool),
			typeof(HistoryTabView),
			new PropertyMetadata(false, ContactHistoryModeChangedCallback));

	public bool ContactHistoryMode
	{
		get => (bool)GetValue(ContactHistoryModeProperty);
		set => SetValue(ContactHistoryModeProperty, value);
	}

	/// <summary>
	/// Contact mode hides the history-type selector plus the custom forms, survey, test sign-off
	/// and links grids.
	/// </summary>
	static void ContactHistoryModeChangedCallback(DependencyObject d,
	                                              DependencyPropertyChangedEventArgs e)
	{
		var c = (HistoryTabView)d;
		
		if ((bool)e.NewValue) {
			c.HistoryTypesComboBox.Visibility = Visibility.Collapsed;
			c.CustomFormsHistoryGrid.Visibility = Visibility.Collapsed;
			c.SurveyHistoryGrid.Visibility = Visibility.Collapsed;
			c.TestSignOffHistoryGrid.Visibility = Visibility.Collapsed;
			c.LinksHistoryGrid.Visibility = Visibility.Collapsed;
		}
	}
	
	public static readonly DependencyProperty TaskHistoryModeProperty =
		DependencyProperty.Register(nameof(TaskHistoryMode),
			typeof(bool),
			typeof(HistoryTabView),
			new PropertyMetadata(false, TaskHistoryModeChangedCallback));

	public bool TaskHistoryMode
	{
		get => (bool)GetValue(TaskHistoryModeProperty);
		set => SetValue(TaskHistoryModeProperty, value);
	}

	/// <summary>
	/// Task mode hides the survey, test sign-off and links grids, but keeps the type selector and
	/// the custom forms grid.
	/// </summary>
	static void TaskHistoryModeChangedCallback(DependencyObject d,
	                                              DependencyPropertyChangedEventArgs e)
	{
		var c = (HistoryTabView)d;
		
		if ((bool)e.NewValue) {
			c.SurveyHistoryGrid.Visibility = Visibility.Collapsed;
			c.TestSignOffHistoryGrid.Visibility = Visibility.Collapsed;
			c.LinksHistoryGrid.Visibility = Visibility.Collapsed;
		}
	}

	public HistoryTabView()
	{
		InitializeComponent();
	}
}
