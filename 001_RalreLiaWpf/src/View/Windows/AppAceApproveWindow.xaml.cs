/*
 * A window that fetches ACE app recommendations for a list of app ids, shows them in PrimaryGrid
 * and lets the user mark field-level approvals before sending the marked rows back through the
 * API. Load stores the ids and starts LoadTask, which fills _apps and binds it to the grid.
 * Context menu commands, quick buttons and per-row toggle buttons only flip approval flags on the
 * loaded items. Save posts the items that carry any approval through ApplyApprovalsTask, which
 * broadcasts the response, records that changes were made and reloads. SetViewMode decides which
 * option groups and context menu items are visible, and closing the window reports _changesMade as
 * the dialog result.
 */
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Modules.Applications.AppConfidenceEngine;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Windows
{
	public partial class AppAceApproveWindow : ProjectWindowBase
	{
		#region #### Vars ####

		/// <summary>
		/// Defaults to false, like the other two visibility properties, so every option group stays
		/// hidden until SetViewMode turns some on.
		/// </summary>
		public static readonly DependencyProperty ShowRationalisationOptionsProperty = DependencyProperty.Register(nameof(ShowRationalisationOptions), typeof(bool), typeof(AppAceApproveWindow), new PropertyMetadata(false));

		public static readonly DependencyProperty ShowNormalisationOptionsProperty = DependencyProperty.Register(nameof(ShowNormalisationOptions), typeof(bool), typeof(AppAceApproveWindow), new PropertyMetadata(false));

		public static readonly DependencyProperty ShowModeSwitcherButtonsProperty = DependencyProperty.Register(nameof(ShowModeSwitcherButtons), typeof(bool), typeof(AppAceApproveWindow), new PropertyMetadata(false));

		public bool ShowRationalisationOptions
		{
			get => (bool)GetValue(ShowRationalisationOptionsProperty);
			set => SetValue(ShowRationalisationOptionsProperty, value);
		}

		public bool ShowNormalisationOptions
		{
			get => (bool)GetValue(ShowNormalisationOptionsProperty);
			set => SetValue(ShowNormalisationOptionsProperty, value);
		}

		public bool ShowModeSwitcherButtons
		{
			get => (bool)GetValue(ShowModeSwitcherButtonsProperty);
			set => SetValue(ShowModeSwitcherButtonsProperty, value);
		}

		/// <summary>
		/// Starts false on each Load and turns true once approvals have been sent, so
		/// OnPreviewClosed can return it as DialogResult.
		/// </summary>
		private bool _changesMade;
		private readonly Api.Api _api;
		/// <summary>
		/// Set only by Load; LoadTask reads its Count, so Load has to run before Reload or the
		/// checkbox handler call LoadTask.
		/// </summary>
		private List<int> _appIds;
		/// <summary>
		/// The rows currently bound to PrimaryGrid; null until the first load finishes, empty after
		/// a failed fetch.
		/// </summary>
		private List<AceApproveItem> _apps;

		#endregion

		#region #### Ctor ####

		public AppAceApproveWindow(Api.Api api)
		{
			InitializeComponent();
			_api = api;

			MinWidth = 600;
			MinHeight = 500;
			// The window takes 95% of the owner's size, e.g. an owner of 1000 by 800 gives 950 by
			// 760, while MinWidth and MinHeight keep it at least 600 by 500 even for a smaller
			// owner.
			Width = Owner.Width * 0.95;
			Height = Owner.Height * 0.95;
		}

		#endregion

		#region #### View Modes ####

		public enum AceViewMode
		{
			Normalisation,
			Rationalisation,
			Both
		}

		public void SetViewMode(AceViewMode mode)
		{
			// Every option group and context menu item is reset to hidden first, so switching
			// modes never leaves items from the previous mode visible.
			ShowNormalisationOptions = false;
			ShowRationalisationOptions = false;
			ShowModeSwitcherButtons = false;
			CtxUnApproveRationalisation.Visibility = Visibility.Collapsed;
			CtxUnApproveNormalisation.Visibility = Visibility.Collapsed;
			CtxApproveRationalisation.Visibility = Visibility.Collapsed;
			CtxApproveNormalisation.Visibility = Visibility.Collapsed;

			switch (mode)
			{
				case AceViewMode.Normalisation:
					Header = "Approve ACE App Normalisation Recommendations";
					ShowNormalisationOptions = true;
					CtxApproveNormalisation.Visibility = Visibility.Visible;
					CtxUnApproveNormalisation.Visibility = Visibility.Visible;
					break;
				case AceViewMode.Rationalisation:
					Header = "Approve ACE App Rationalisation Recommendations";
					ShowRationalisationOptions = true;
					CtxApproveRationalisation.Visibility = Visibility.Visible;
					CtxUnApproveRationalisation.Visibility = Visibility.Visible;
					break;
				// Only this mode shows the mode switcher buttons, along with both option groups
				// and all four context menu items.
				case AceViewMode.Both:
					Header = "Approve ACE App Recommendations";
					ShowModeSwitcherButtons = true;
					ShowNormalisationOptions = true;
					ShowRationalisationOptions = true;
					CtxApproveRationalisation.Visibility = Visibility.Visible;
					CtxApproveNormalisation.Visibility = Visibility.Visible;
					CtxUnApproveRationalisation.Visibility = Visibility.Visible;
					CtxUnApproveNormalisation.Visibility = Visibility.Visible;
					break;
			}
		}

		#endregion

		#region #### Events ####

		private void Reload_Click(object sender, EventArgs e) => LoadTask().FireAndForgetSafeAsync();

		private void Save_Click(object sender, EventArgs e)
		{
			// Saving before any load has finished does nothing.
			if (_apps == null)
			{
				return;
			}

			// Only rows with at least one approval flag are sent; if none are marked, no API call
			// is made.
			var apps = _apps.Where(x => x.AnyApprovals()).ToList();
			if (apps.Any())
			{
				ApplyApprovalsTask(apps).FireAndForgetSafeAsync();
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The menu item's CommandParameter text selects the branch in ActionApprovalCmd, so it
		/// must match one of the case labels exactly.
		/// </summary>
		private void ContextMenu_Click(object sender, Telerik.Windows.RadRoutedEventArgs e) => ActionApprovalCmd(((RadMenuItem)sender).CommandParameter.ToString());

		/// <summary>
		/// Like the context menu, the quick buttons act only on the selected grid rows, not on
		/// every loaded row.
		/// </summary>
		private void QuickApproveRationalisation_Click(object sender, System.EventArgs e) => ActionApprovalCmd("Approve-Rationalisation-All");

		private void QuickApproveNormalisation_Click(object sender, System.EventArgs e) => ActionApprovalCmd("Approve-Normalisation-All");
		#endregion

		#region #### Commands ####

		private void ActionApprovalCmd(string cmd)
		{
			// With no rows selected, no command has any effect.
			if (PrimaryGrid.SelectedItems == null || PrimaryGrid.SelectedItems.Count == 0)
			{
				return;
			}

			var sel = new List<AceApproveItem>();
			foreach (var item in PrimaryGrid.SelectedItems)
			{
				sel.Add((AceApproveItem)item);
			}

			// Commands follow the form Verb-Group-Field. An unknown string matches no case and
			// changes nothing.
			switch (cmd)
			{
				// Approve branches set a flag only where the matching delta is true, so a field
				// with no proposed change is never marked approved.
				case "Approve-All-All":
					sel.Where(x => x.AppVendorDelta).ToList().ForEach(x => x.ApproveAppVendor = true);
					sel.Where(x => x.AppNameDelta).ToList().ForEach(x => x.ApproveAppName = true);
					sel.Where(x => x.AppVersionDelta).ToList().ForEach(x => x.ApproveAppVersion = true);
					sel.Where(x => x.AppEditionDelta).ToList().ForEach(x => x.ApproveAppEdition = true);
					sel.Where(x => x.AppStatusDelta).ToList().ForEach(x => x.ApproveStatus = true);
					sel.Where(x => x.AceCategoryDelta).ToList().ForEach(x => x.ApproveAceCategory = true);
					sel.Where(x => x.AceDescriptionDelta).ToList().ForEach(x => x.ApproveAceDescription = true);
					break;
				case "Approve-Rationalisation-All":
					sel.Where(x => x.AppStatusDelta).ToList().ForEach(x => x.ApproveStatus = true);
					break;
				case "Approve-Rationalisation-Accept":
					// Of the selected rows, only those with a status change whose target is
					// Accepted are approved; for example, a row moving to Rejected is left as it
					// was.
					sel.Where(x => x.AppStatusDelta).Where(x => x.AppStatusToEnum == AppStatusToEnum.Accepted).ToList().ForEach(x => x.ApproveStatus = true);
					break;
				case "Approve-Rationalisation-Reject":
					sel.Where(x => x.AppStatusDelta).Where(x => x.AppStatusToEnum == AppStatusToEnum.Rejected).ToList().ForEach(x => x.ApproveStatus = true);
					break;
				case "Approve-Rationalisation-Supersede":
					sel.Where(x => x.AppStatusDelta).Where(x => x.AppStatusToEnum == AppStatusToEnum.Superseded).ToList().ForEach(x => x.ApproveStatus = true);
					break;
				case "Approve-Normalisation-All":
					sel.Where(x => x.AppVendorDelta).ToList().ForEach(x => x.ApproveAppVendor = true);
					sel.Where(x => x.AppNameDelta).ToList().ForEach(x => x.ApproveAppName = true);
					sel.Where(x => x.AppVersionDelta).ToList().ForEach(x => x.ApproveAppVersion = true);
					sel.Where(x => x.AceCategoryDelta).ToList().ForEach(x => x.ApproveAceCategory = true);
					sel.Where(x => x.AceDescriptionDelta).ToList().ForEach(x => x.ApproveAceDescription = true);
					sel.Where(x => x.AppEditionDelta).ToList().ForEach(x => x.ApproveAppEdition = true);
					break;
				case "Approve-Normalisation-Category":
					sel.Where(x => x.AceCategoryDelta).ToList().ForEach(x => x.ApproveAceCategory = true);
					break;
				case "Approve-Normalisation-Description":
					sel.Where(x => x.AceDescriptionDelta).ToList().ForEach(x => x.ApproveAceDescription = true);
					break;
				case "Approve-Normalisation-Vendor":
					sel.Where(x => x.AppVendorDelta).ToList().ForEach(x => x.ApproveAppVendor = true);
					break;
				case "Approve-Normalisation-Name":
					sel.Where(x => x.AppNameDelta).ToList().ForEach(x => x.ApproveAppName = true);
					break;
				case "Approve-Normalisation-Edition":
					sel.Where(x => x.AppEditionDelta).ToList().ForEach(x => x.ApproveAppEdition = true);
					break;
				case "Approve-Normalisation-Version":
					sel.Where(x => x.AppVersionDelta).ToList().ForEach(x => x.ApproveAppVersion = true);
					break;
				// UnApprove branches mostly clear flags on every selected row without checking
				// deltas, since clearing an unset flag has no effect.
				case "UnApprove-All-All":
					sel.ForEach(x => x.ApproveAceCategory = false);
					sel.ForEach(x => x.ApproveAceDescription = false);
					sel.ForEach(x => x.ApproveAppVendor = false);
					sel.ForEach(x => x.ApproveAppName = false);
					sel.ForEach(x => x.ApproveAppVersion = false);
					sel.ForEach(x => x.ApproveAppEdition = false);
					sel.ForEach(x => x.ApproveStatus = false);
					break;
				case "UnApprove-Rationalisation-All":
					sel.ForEach(x => x.ApproveStatus = false);
					break;
				case "UnApprove-Rationalisation-Accept":
					// Filters only on the target status, not on AppStatusDelta, unlike the
					// matching approve command.
					sel.Where(x => x.AppStatusToEnum == AppStatusToEnum.Accepted).ToList().ForEach(x => x.ApproveStatus = false);
					break;
				case "UnApprove-Rationalisation-Reject":
					sel.Where(x => x.AppStatusToEnum == AppStatusToEnum.Rejected).ToList().ForEach(x => x.ApproveStatus = false);
					break;
				case "UnApprove-Rationalisation-Supersede":
					sel.Where(x => x.AppStatusToEnum == AppStatusToEnum.Superseded).ToList().ForEach(x => x.ApproveStatus = false);
					break;
				case "UnApprove-Normalisation-All":
					sel.ForEach(x => x.ApproveAceCategory = false);
					sel.ForEach(x => x.ApproveAceDescription = false);
					sel.ForEach(x => x.ApproveAppVendor = false);
					sel.ForEach(x => x.ApproveAppName = false);
					sel.ForEach(x => x.ApproveAppVersion = false);
					sel.ForEach(x => x.ApproveAppEdition = false);
					break;
				// Category and Description un-approvals, unlike the Vendor, Name, Edition and
				// Version ones, touch only rows that have that delta.
				case "UnApprove-Normalisation-Category":
					sel.Where(x => x.AceCategoryDelta).ToList().ForEach(x => x.ApproveAceCategory = false);
					break;
				case "UnApprove-Normalisation-Description":
					sel.Where(x => x.AceDescriptionDelta).ToList().ForEach(x => x.ApproveAceDescription = false);
					break;
				case "UnApprove-Normalisation-Vendor":
					sel.ForEach(x => x.ApproveAppVendor = false);
					break;
				case "UnApprove-Normalisation-Name":
					sel.ForEach(x => x.ApproveAppName = false);
					break;
				case "UnApprove-Normalisation-Edition":
					sel.ForEach(x => x.ApproveAppEdition = false);
					break;
				case "UnApprove-Normalisation-Version":
					sel.ForEach(x => x.ApproveAppVersion = false);
					break;
			}
		}

		#endregion

		#region #### Tasks ####

		public void Load(List<int> appIds)
		{
			_changesMade = false;
			// A null or empty list becomes an empty one, which makes LoadTask return at once
			// without calling the API.
			_appIds = appIds == null || appIds.Count == 0 ? new() : appIds;
			LoadTask().FireAndForgetSafeAsync();
		}

		/// <summary>
		/// Each run replaces _apps with new items from the API, so approval flags set but not saved
		/// are lost on reload.
		/// </summary>
		public async Task LoadTask()
		{
			// With no ids, the grid keeps whatever it showed before and the busy indicator is
			// never raised.
			if (_appIds.Count == 0)
			{
				return;
			}

			IsBusy.IsBusy = true;
			IsBusy.BusyContent = "Getting Recommendations";
			MessagePanel.Visibility = Visibility.Collapsed;
			var response = await _api.Applications.Rationalisation.GetAppRatRecommendationsAsync(_appIds);
			if (!response.IsSuccess)
			{
				// On failure the grid is bound to an empty list and the API's error text is shown
				// in the message panel.
				_apps = new List<AceApproveItem>();
				MessagePanel.Visibility = Visibility.Visible;
				MessageText.Text = response.ErrorMessage;
			}
			else
			{
				// When the checkbox is checked, only rows with at least one proposed change
				// (AnyDelta) are kept; otherwise every returned item is shown.
				_apps = ShowRecommendationsCkx.IsChecked.GetValueOrDefault() ? response.Items.Where(x => x.AnyDelta).ToList() : response.Items;
			}

			PrimaryGrid.ItemsSource = _apps;
			IsBusy.IsBusy = false;
		}

		public async Task ApplyApprovalsTask(List<AceApproveItem> apps)
		{
			IsBusy.IsBusy = true;
			IsBusy.BusyContent = "Applying Recommendations";
			// The response is broadcast to any WeakReferenceMessenger recipients whether or not it
			// reports success.
			var response = await _api.Applications.Rationalisation.ApproveAppRatRecommendationsAsync(apps);
			WeakReferenceMessenger.Default.Send(response);

			// Set before the reload so the close result reflects the submission even if the reload
			// fails.
			_changesMade = true;
			// Reloading fetches fresh recommendations, so approved changes drop out of the
			// filtered view once applied.
			await LoadTask();
			IsBusy.IsBusy = false;
		}

		#endregion

		#region #### Events ####

		/// <summary>
		/// A true result tells the caller that approvals were sent during this session.
		/// </summary>
		private void OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e) => DialogResult = _changesMade;

		/// <summary>
		/// Toggling the filter refetches from the API instead of filtering the current _apps in
		/// place.
		/// </summary>
		private void ShowRecommendations_CheckedChanged(object sender, RoutedEventArgs e) => LoadTask().FireAndForgetSafeAsync();

		/// <summary>
		/// Each toggle button carries its row's item as CommandParameter; the type check skips the
		/// click if the parameter is not an AceApproveItem. Unlike the approve commands, toggles
		/// ignore deltas, so a field without a change can still be marked.
		/// </summary>
		private void ToggleStatus_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveStatus = !item.ApproveStatus;
			}
		}

		private void ToggleAceCategory_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAceCategory = !item.ApproveAceCategory;
			}
		}

		private void ToggleAceDescription_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAceDescription = !item.ApproveAceDescription;
			}
		}

		private void ToggleAppVendor_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAppVendor = !item.ApproveAppVendor;
			}
		}

		private void ToggleAppName_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAppName = !item.ApproveAppName;
			}
		}

		private void ToggleAppVersion_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAppVersion = !item.ApproveAppVersion;
			}
		}

		/// <summary>
		/// Same toggle pattern as above, here for the edition approval flag.
		/// </summary>
		private void ToggleAppEdition_OnClick(object sender, RoutedEventArgs e)
		{
			if (((RadButton)sender).CommandParameter is AceApproveItem item)
			{
				item.ApproveAppEdition = !item.ApproveAppEdition;
			}
		}
		#endregion
	}
}
