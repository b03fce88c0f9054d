/*
 * Drives the links tabs of a module item's details view: it builds the permission-guarded link
 * commands, loads the links of the focused links tab, and runs bulk actions on the rows selected
 * in the links grid. Each bulk action is started through TaskUtilities.FireAndForgetAsync with the
 * shared IsBusy["Links"] indicator. The task then collects the selected link ids, asks the user to
 * confirm or supply input, and calls the links service for the current Module. Afterwards it
 * reports the result, quietly reloads the focused tab and refreshes the tab counts. The methods
 * share _inFocusLinksTab, InFocusTab, LinkTabs, InstanceId and the busy entry, and
 * WireLinksCommands must run before any of the commands are bound or executed.
 */
using RalreLia.Api.Interfaces;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Gamification.Aggregates;
using RalreLia.Shared.Gamification.ClientViewDto;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Assets.Appraisal;
using RalreLia.Shared.Modules.Testing.ProjectMethodology;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.ApprovalGate;
using RalreLia.Shared.Project.AuditHistory;
using RalreLia.Shared.Project.AutoLinks;
using RalreLia.Shared.Project.Comments;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomFields;
using RalreLia.Shared.Project.InputWindow;
using RalreLia.Shared.Project.Issues;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Project.Resources;
using RalreLia.Shared.Project.StoriesOutliers;
using RalreLia.Shared.Project.Test.ProjectPlanning;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Utility;
using RalreLia.Shared.Widgets;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Builders;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Common;
using RalreLia.Wpf.Common.Helpers;
using RalreLia.Wpf.Core.AppSetup.Preferences;
using RalreLia.Wpf.Core.AppSetup.Project;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.QuickAccess;
using RalreLia.Wpf.ViewModel.Applications;
using RalreLia.Wpf.ViewModel.Bespoke;
using Telerik.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace RalreLia.Wpf.ViewModel.BaseViewModel
{
	public partial class DetailsViewModelBase<TDetails> : CommonViewModelBase, IDetailsObservableObject, IDetailsSettingsCollection, IInstanceId, ILoadInstance, IDetailsObservableObjectCommands, ITestingGrid where TDetails : CommonDetailsViewProperties, IModuleItemDetails
	{
		#region Links

		/// <summary>
		/// Builds every link command with a can-execute predicate, so bound buttons enable only
		/// when Api.User grants the needed right on the current Module. Write actions also require
		/// the named link permission (for example "Link-Reject") and IsNotLad() to be true, while
		/// reloading needs only read access.
		/// </summary>
		private void WireLinksCommands()
		{
			ReloadLinksCommand = new RelayCommand<int>(x => ReloadLinks(x), x => Api.User.CanRead(Module) );
			CreateNewLinksCommand = new RelayCommand<string>(x => CreateNewLinks(x), x => Api.User.CanWriteAnd(Module, "Link-Create") && IsNotLad());

			UpdateLastUsedDateByLinkIdsCommand = new RelayCommand(UpdateLastUsedDateByLinkIds, () => Api.User.CanWriteAnd(Module, "Link-Create") && IsNotLad());
			AddLinkTagsByLinkIdsCommand = new RelayCommand(AddLinkTagsByLinkIds, () => Api.User.CanWrite(Module) && IsNotLad());
			RemoveLinkTagsByLinkIdsCommand = new RelayCommand(RemoveLinkTagsByLinkIds, () => Api.User.CanWrite(Module) && IsNotLad());
			RejectByLinkIdsCommand = new RelayCommand(RejectByLinkIds, () => Api.User.CanWriteAnd(Module, "Link-Reject") && IsNotLad());
			UnRejectByLinkIdsCommand = new RelayCommand(UnRejectByLinkIds, () => Api.User.CanWriteAnd(Module, "Link-Reject") && IsNotLad());
			DeleteByLinkIdsCommand = new RelayCommand(DeleteByLinkIds, () => Api.User.CanWriteAnd(Module, "Link-Delete") && IsNotLad());
			RejectLinksByModuleItemIdsCommand = new RelayCommand<string>(RejectLinksByModuleItemIds, x => Api.User.CanWriteAnd(Module, "Link-Reject") && IsNotLad());
			UnRejectLinksByModuleItemIdsCommand = new RelayCommand<string>(UnRejectLinksByModuleItemIds, x => Api.User.CanWriteAnd(Module, "Link-Reject") && IsNotLad());
			DeleteLinksByModuleItemIdsCommand = new RelayCommand<string>(DeleteLinksByModuleItemIds, x => Api.User.CanWriteAnd(Module, "Link-Delete") && IsNotLad());

			// This command has no can-execute predicate, so it is always enabled regardless of
			// permissions.
			LinksGridSelectionChangedCommand = new RelayCommand<IList>(LinksGridSelectionChanged);
			// The weak-reference messenger does not keep this view model alive; messages are
			// routed back through the recipient argument r rather than a captured this.
			WeakReferenceMessenger.Default.Register<DetailsViewModelBase<TDetails>, TriggerAutoLinksViewMsg>(this, (r, m) => r.TriggerAutoLinksViewMsgReceived(m));
		}

		/// <summary>
		/// Call this when permissions or IsNotLad() may have changed, so the create, reject,
		/// unreject and delete buttons re-query their predicates; commands not listed here keep
		/// their last enabled state until re-queried elsewhere.
		/// </summary>
		private void CanExecuteChangedLinksCommands()
		{
			CreateNewLinksCommand.NotifyCanExecuteChanged();
			RejectByLinkIdsCommand.NotifyCanExecuteChanged();
			UnRejectByLinkIdsCommand.NotifyCanExecuteChanged();
			DeleteByLinkIdsCommand.NotifyCanExecuteChanged();
			RejectLinksByModuleItemIdsCommand.NotifyCanExecuteChanged();
			UnRejectLinksByModuleItemIdsCommand.NotifyCanExecuteChanged();
			DeleteLinksByModuleItemIdsCommand.NotifyCanExecuteChanged();
		}

		private void TriggerAutoLinksViewMsgReceived(TriggerAutoLinksViewMsg msg)
		{
			// Several links tabs can be open, so a refresh request aimed at another tab number is
			// ignored.
			if (msg.LinkTabNumber != _inFocusLinksTab)
				return;
			TriggerAutoLinksRefresh();
		}
		#region ReloadLinks

		public RelayCommand<int> ReloadLinksCommand { get; private set; }

		/// <summary>
		/// Entry point for the reload command; a request from a tab that is not in focus does
		/// nothing, and a matching one reloads with the "Reloaded..." alert shown.
		/// </summary>
		public void ReloadLinks(int tabNumber)
		{
			if (tabNumber != _inFocusLinksTab)
				return;

			ReloadLinks(false);
		}

		/// <summary>
		/// Get the links for this Module Instance
		/// </summary>
		/// <param name="suppressReloadMsg">supress reload messages (when called within another function)</param>
		public async void ReloadLinks(bool suppressReloadMsg)
		{
			// Links load only while one of the four links tabs is in focus; the name check
			// lower-cases InFocusTab, so "TabLinksTab2" matches as well.
			if (InFocusTab == null)
				return;

			if (InFocusTab.ToLower() != "tablinkstab1" && InFocusTab.ToLower() != "tablinkstab2" && InFocusTab.ToLower() != "tablinkstab3" && InFocusTab.ToLower() != "tablinkstab4")
				return;

			IsBusy["Links"].IsBusy = true;
			// The tab number is captured before the await so the result is stored on the tab that
			// requested it, even if focus moves while the call is running.
			var tabNumber = _inFocusLinksTab;

			// All the include flags are read from the focused tab before the await, so they
			// reflect that tab's settings at the moment the request starts. The call returns the
			// links together with the instance id they were fetched for.
			var tmpResult = await Api.ServiceLocator.Links(Module).GetLinksAsync(InstanceId,
					LinkTabs[_inFocusLinksTab].IncludeAppLinks,
					LinkTabs[_inFocusLinksTab].IncludeUserLinks,
					LinkTabs[_inFocusLinksTab].IncludeDeviceLinks,
					LinkTabs[_inFocusLinksTab].IncludeMailboxLinks,
					LinkTabs[_inFocusLinksTab].IncludeBespokeLinks,
					LinkTabs[_inFocusLinksTab].IncludeLinkInfo,
					LinkTabs[_inFocusLinksTab].IncludeLinkTags,
					LinkTabs[_inFocusLinksTab].IncludeRejectedLinks,
					LinkTabs[_inFocusLinksTab].IncludeArchiveDeleted,
					LinkTabs[_inFocusLinksTab].IncludePendingQueue,
					LinkTabs[_inFocusLinksTab].IncludeAffinity,
					LinkTabs[_inFocusLinksTab].AppPreRationalisation);

			// InstanceId could be changed while loading links
			if (tmpResult.Item2 != InstanceId)
				return;

			// Storing the links on the tab assumes the instance id still matches; a stale result
			// for a previously shown item is dropped by the check above.
			LinkTabs[tabNumber].Links = tmpResult.Item1;
			IsBusy["Links"].IsBusy = false;

			// Callers that chain several steps pass true so the user sees only their own result
			// message instead of an extra "Reloaded..." alert.
			if (!suppressReloadMsg)
				this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success) { AddToSideBar = false });
		}
		#endregion

		#region CreateNewLinks

		public RelayCommand<string> CreateNewLinksCommand { get; private set; }

		/// <summary>
		/// Create New Links
		/// </summary>
		/// <param name="moduleId">Module to add links to</param>
		public void CreateNewLinks(string moduleId)
		{
			// The task is started and not awaited; FireAndForgetAsync receives the shared busy
			// indicator and the "Creating Links" label.
			TaskUtilities.FireAndForgetAsync(CreateNewLinksTask(moduleId), IsBusy["Links"], "Creating Links", false);
		}

		private async Task CreateNewLinksTask(string moduleId)
		{
			// Enum.TryParse accepts either a ModuleType name or a numeric string; any other value
			// ends the task quietly without creating links.
			if (!Enum.TryParse(moduleId, out ModuleType destModuleId))
				return;

			// The switch is on the module of this details view, not the destination: each case
			// resolves that module's grid view model from Ioc and passes this item's InstanceId as
			// a one-element id collection. For example, a device detail page linking to
			// Applications calls DeviceGridViewModel.AddLinksTask(ModuleType.Applications,
			// [InstanceId]).
			switch (Module)
			{
				case ModuleType.Applications:
					int appId = InstanceId;
					await Ioc.Default.GetService<ApplicationGridViewModel>().AddLinksTask(destModuleId, [appId]);
					break;

				case ModuleType.UserMigrations:
					int userId = InstanceId;
					await Ioc.Default.GetService<ViewModel.UserMigrations.UserMigrationGridViewModel>().AddLinksTask(destModuleId, [userId]);
					break;

				case ModuleType.Devices:
					int deviceId = InstanceId;
					await Ioc.Default.GetService<ViewModel.Devices.DeviceGridViewModel>().AddLinksTask(destModuleId, [deviceId]);
					break;

				case ModuleType.Mailboxes:
					int mailboxId = InstanceId;
					await Ioc.Default.GetService<ViewModel.Mailboxes.MailboxGridViewModel>().AddLinksTask(destModuleId, [mailboxId]);
					break;

				case ModuleType.BespokeModule:
					int bespokeId = InstanceId;
					await Ioc.Default.GetService<BespokeGridViewModel>().AddLinksTask(destModuleId, [bespokeId]);
					break;
				default:
					// A module type without a grid view model case throws here, so adding a module
					// to the details view also needs a case in this switch.
					throw new ArgumentException("Invalid Module Id. #926d6");
			}

			// The reload runs with its message suppressed and is not awaited (it is async void);
			// the tab counts are then refreshed and awaited.
			this.ReloadLinks(true);
			await RefreshTabCountsTask();
		}
		#endregion

		#region UpdateLastUsedDateByLinkIds

		public RelayCommand UpdateLastUsedDateByLinkIdsCommand { get; private set; }

		/// <summary>
		/// Update Last Used Date By LinkIds
		/// </summary>
		public void UpdateLastUsedDateByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(UpdateLastUsedDateByLinkIdsTask(), IsBusy["Links"], "Updating Links", false);
		}

		private async Task UpdateLastUsedDateByLinkIdsTask()
		{
			// Passing null means the rejected state is not filtered, so every selected row with a
			// non-zero link id takes part.
			var selectedLinkIds = GetSelectedLinkIds(null);
			if (selectedLinkIds.Count == 0)
			{
				// On an empty selection the busy flag is cleared here explicitly before returning.
				this.AlertUI("No valid items selected on the grid", MsMessageStatus.Warning);
				IsBusy["Links"].IsBusy = false;
				return;
			}

			// If the user closes the date dialog without saving, nothing is sent to the service.
			if (!GetInputWindow.TryGetInputDate(UserInputTypes.DateTime, "Last Used Date", "Please select new Last Used Date", true, "Save", null, null, null, out DateTime? lastUsedDate))
				return;

			var tmpResult = await Api.ServiceLocator.Links(Module).SetLastUsedDateByLinkIdsAsync(selectedLinkIds, lastUsedDate);
			this.AlertUI(tmpResult);

			this.ReloadLinks(true);
			await RefreshTabCountsTask();
		}
		#endregion

		#region AddLinkTagsByLinkIds

		public RelayCommand AddLinkTagsByLinkIdsCommand { get; private set; }

		public RelayCommand RemoveLinkTagsByLinkIdsCommand { get; private set; }

		/// <summary>
		/// Add Link Tags By LinkIds
		/// </summary>
		public void AddLinkTagsByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(AddRemoveLinkTagsByLinkIds(true), IsBusy["Links"], "Adding Link Tags", false);
		}

		/// <summary>
		/// Remove Link Tags By LinkIds
		/// </summary>
		public void RemoveLinkTagsByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(AddRemoveLinkTagsByLinkIds(false), IsBusy["Links"], "Removing Link Tags", false);
		}

		/// <summary>
		/// Adding and removing tags share one flow; isAddAction switches the dialog text, button
		/// caption and service call.
		/// </summary>
		private async Task AddRemoveLinkTagsByLinkIds(bool isAddAction)
		{
			var selectedLinkIds = GetSelectedLinkIds(null);
			if (selectedLinkIds.Count == 0)
			{
				this.AlertUI("No valid items selected on the grid", MsMessageStatus.Warning);
				IsBusy["Links"].IsBusy = false;
				return;
			}

			// The selector window is created once and reused by later add and remove calls, with
			// SetupDialog reconfiguring it each time.
			_linkTagSelectorWindow ??= new ItemSelectorWindow();

			// The list offers the project's visible link tags and displays their "ItemValue"
			// member.
			_linkTagSelectorWindow.SetupDialog<MenuItemViewDto>("Link Tags",
				isAddAction ? "Select Link Tag(s) to Add" : "Select Link Tag(s) to Remove",
				ProjectConfig.Project.LinkTagsVisible,
				"ItemValue",
				true, isAddAction ? "Add Tag(s)" : "Remove Tag(s)", false);

			// ShowDialog returns a nullable bool, so only an explicit true (confirmed) continues;
			// false or null cancels.
			if (_linkTagSelectorWindow.ShowDialog() != true)
				return;

			// The tag DTO pairs the selected link ids with the MenuItemId of each chosen tag. This
			// flow goes through Api.Links rather than the module-specific service used by the
			// other actions.
			var selectedTaggedItems = _linkTagSelectorWindow.SelectedItems<MenuItemViewDto>();
			MsMessage msMessage;
			if (isAddAction)
				msMessage = await Api.Links.AddLinkTagsAsync(new UpdateLinkTagsDto(selectedLinkIds, selectedTaggedItems.Select(x => x.MenuItemId).ToList()));
			else
				msMessage = await Api.Links.RemoveLinkTagsAsync(new UpdateLinkTagsDto(selectedLinkIds, selectedTaggedItems.Select(x => x.MenuItemId).ToList()));

			this.AlertUI(msMessage);

			this.ReloadLinks(true);
			await RefreshTabCountsTask();
		}
		#endregion

		#region RejectLinks

		public RelayCommand RejectByLinkIdsCommand { get; private set; }

		/// <summary>
		/// Reject By LinkIds
		/// </summary>
		public void RejectByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(RejectByLinkIdsTask(LinkUpdateAction.Reject), IsBusy["Links"], "Rejecting Links", false);
		}

		public RelayCommand UnRejectByLinkIdsCommand { get; private set; }

		/// <summary>
		/// UnReject By LinkIds
		/// </summary>
		public void UnRejectByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(RejectByLinkIdsTask(LinkUpdateAction.Unreject), IsBusy["Links"], "Unrejecting Links", false);
		}

		public RelayCommand DeleteByLinkIdsCommand { get; private set; }

		/// <summary>
		/// Deletes By LinkIds
		/// </summary>
		public void DeleteByLinkIds()
		{
			TaskUtilities.FireAndForgetAsync(RejectByLinkIdsTask(LinkUpdateAction.Delete), IsBusy["Links"], "Deleting Links", false);
		}

		private async Task RejectByLinkIdsTask(LinkUpdateAction action)
		{
			// The filter keeps only rows that the action can change. Reject passes false, so only
			// unrejected links are picked; Unreject passes true; Delete passes null, so every link
			// is picked. For example, with three selected links of which one is rejected, Reject
			// acts on two and Unreject on one.
			bool? isRejected = action == LinkUpdateAction.Unreject;
			if( action is LinkUpdateAction.Delete)
				isRejected = null;

			var selectedLinkIds = GetSelectedLinkIds(isRejected);
			if (selectedLinkIds.Count == 0)
			{
				this.AlertUI("No valid items selected on the grid", MsMessageStatus.Warning);
				IsBusy["Links"].IsBusy = false;
				return;
			}

			bool shouldProceed = false;

			// Each action uses its own confirmation style (warning, confirm or delete), and the
			// prompt shows how many distinct links will be affected.
			switch (action)
			{
				case LinkUpdateAction.Reject:
					shouldProceed = ConfirmWindow.ShowWarning("Reject Links", $"Reject {selectedLinkIds.Count} links?", "Reject Links");
					break;
				case LinkUpdateAction.Unreject:
					shouldProceed = ConfirmWindow.ShowConfirm("Unreject Links", $"Unreject {selectedLinkIds.Count} links?", "Unreject Links");
					break;
				case LinkUpdateAction.Delete:
					shouldProceed = ConfirmWindow.ShowDelete("Delete Links", $"Delete {selectedLinkIds.Count} links?", "Delete Links");
					break;
			}

			// When the user declines, the busy flag is cleared before returning.
			if (!shouldProceed)
			{
				IsBusy["Links"].IsBusy = false;
				return;
			}

			// The service is looked up for the current Module, so the same link ids are sent to
			// that module's links endpoint.
			var links = Api.ServiceLocator.Links(Module);
			MsMessage msMessage;

			switch (action)
			{
				case LinkUpdateAction.Reject:
					msMessage = await links.RejectByLinkIdsAsync(selectedLinkIds);
					break;
				case LinkUpdateAction.Unreject:
					msMessage = await links.UnRejectByLinkIdsAsync(selectedLinkIds);
					break;
				case LinkUpdateAction.Delete:
					msMessage = await links.DeleteByLinkIdsAsync(selectedLinkIds);
					break;
				default:
					throw new ArgumentException("Invalid Link Action. #f07cc");
			}

			this.AlertUI(msMessage);
			this.ReloadLinks(true);
			await RefreshTabCountsTask();
		}

		public RelayCommand<string> RejectLinksByModuleItemIdsCommand { get; private set; }

		/// <summary>
		/// Rejects links by the selected id's in the linked grid - Applications / Devices / Migrations.
		/// </summary>
		public void RejectLinksByModuleItemIds(string moduleId)
		{
			// The string parameter is converted with Convert.ToInt32 before the task starts, so a
			// non-numeric value throws in this handler rather than inside the task; a null string
			// converts to 0.
			TaskUtilities.FireAndForgetAsync(RejectByModuleItemIdsTask(Convert.ToInt32(moduleId), LinkUpdateAction.Reject), IsBusy["Links"], "Rejecting Links", false);
		}

		public RelayCommand<string> UnRejectLinksByModuleItemIdsCommand { get; private set; }

		/// <summary>
		/// UnRejects links by the selected id's in the linked grid - Applications / Devices / Migrations.
		/// </summary>
		public void UnRejectLinksByModuleItemIds(string moduleId)
		{
			// Same conversion rule as the reject handler, passing the Unreject action.
			TaskUtilities.FireAndForgetAsync(RejectByModuleItemIdsTask(Convert.ToInt32(moduleId), LinkUpdateAction.Unreject), IsBusy["Links"], "Rejecting Links", false);
		}

		public RelayCommand<string> DeleteLinksByModuleItemIdsCommand { get; private set; }

		/// <summary>
		/// Deletes links by the selected id's in the linked grid - Applications / Devices / Migrations.
		/// </summary>
		public void DeleteLinksByModuleItemIds(string moduleId)
		{
			// Same conversion rule as the reject handler, passing the Delete action.
			TaskUtilities.FireAndForgetAsync(RejectByModuleItemIdsTask(Convert.ToInt32(moduleId), LinkUpdateAction.Delete), IsBusy["Links"], "Rejecting Links", false);
		}

		#region Reject By LinkIds Helpers
		/// <summary>
		/// Rows with LinkId 0 are skipped, and duplicate ids are collapsed. For example, selected
		/// rows with link ids 5, 5, 0 and 7 yield [5, 7].
		/// </summary>
		protected List<int> GetSelectedLinkIds(bool? isRejected)
		{
			// A non-null isRejected keeps only rows whose IsRejected equals it, while null applies
			// no rejected-state filter.
			if (isRejected != null)
				// not null must match
				return GetSelectedLinks().Where(x => x.LinkId != 0 && x.IsRejected == isRejected).Select(x => x.LinkId).Distinct().ToList();

			return GetSelectedLinks().Where(x => x.LinkId != 0).Select(x => x.LinkId).Distinct().ToList();
		}

		/// <summary>
		/// Returns the distinct application ids of the selected rows that have one, with the same
		/// optional rejected-state filter as GetSelectedLinkIds.
		/// </summary>
		protected List<int> GetSelectedAppIdLinkIds(bool? isRejected)
		{
			if (isRejected != null)
				// not null must match
				return GetSelectedLinks().Where(x => x.AppId != null && x.IsRejected == isRejected).Select(x => (int)x.AppId).Distinct().ToList();

			return GetSelectedLinks().Where(x => x.AppId != null).Select(x => (int)x.AppId).Distinct().ToList();
		}

		/// <summary>
		/// Returns the distinct migration ids of the selected rows that have one, filtered the same
		/// way.
		/// </summary>
		protected List<int> GetSelectedMigrationIdLinkIds(bool? isRejected)
		{
			if (isRejected != null)
				// not null must match
				return GetSelectedLinks().Where(x => x.MigrationId != null && x.IsRejected == isRejected).Select(x => (int)x.MigrationId).Distinct().ToList();

			return GetSelectedLinks().Where(x => x.MigrationId != null).Select(x => (int)x.MigrationId).Distinct().ToList();
		}

		/// <summary>
		/// Returns the distinct device ids of the selected rows that have one, filtered the same
		/// way.
		/// </summary>
		protected List<int> GetSelectedDeviceIdLinkIds(bool? isRejected)
		{
			if (isRejected != null)
				// not null must match
				return GetSelectedLinks().Where(x => x.DeviceId != null && x.IsRejected == isRejected).Select(x => (int)x.DeviceId).Distinct().ToList();

			return GetSelectedLinks().Where(x => x.DeviceId != null).Select(x => (int)x.DeviceId).Distinct().ToList();
		}
		#endregion
		#endregion
		#endregion
	}
}
