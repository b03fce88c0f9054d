/*
 * Base view model that ties one module type to the shared API client and project settings, and
 * sends create, read and update calls to the matching typed endpoint. The constructor copies the
 * API client and configuration from the MainViewModel held by the Ioc.Default container. That view
 * model must be registered and have its ProjectConfig loaded before any subclass is built. The
 * three CRUD methods each switch on Module, so one subclass serves any listed module. Module types
 * without a case throw NotImplementedException.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Enum;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Windows;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Contacts;

namespace RalreLia.Wpf.ViewModel.BaseViewModel
{
    public class CommonViewModelBase : ObservableObject, IModuleProjectConfig, IDetailsSettingsCollection
    {
        #region Class and properties declarations
        /// <summary>
        /// Same client instance that MainViewModel holds. It is assigned once in the constructor
        /// and shared by every view model built from this base.
        /// </summary>
        protected readonly RalreLia.Api.Api Api;
        /// <summary>
        /// Selects the branch in every switch below. Changing it after construction redirects later
        /// CRUD calls, but ModuleConfig still holds the section chosen in the constructor.
        /// </summary>
        public ModuleType Module { get; set; }
        /// <summary>
        /// One busy flag per key in IsBusyTypes.IsBusyList, keyed by name, so views can bind to
        /// each pending operation separately.
        /// </summary>
        public Dictionary<string, ObservableIsBusy> IsBusy { get; set; }
      
        private ProjectSettings _projectConfig;
        private SettingsCollection _moduleConfig;
        private SettingsCollection _defectConfig;
        private SettingsCollection _taskConfig;
        private SettingsCollection _contactConfig;

        /// <summary>
        /// General complete project config file
        /// </summary>
        public ProjectSettings ProjectConfig
        {
            get => _projectConfig;
            // SetProperty raises PropertyChanged only when the new reference differs from the
            // stored one; the settings properties below behave the same way.
            set => SetProperty(ref _projectConfig, value);
        }
        
        /// <summary>
        /// Selected project config parts
        /// </summary>
        public SettingsCollection ModuleConfig
        {
            get => _moduleConfig;
            set => SetProperty(ref _moduleConfig, value);
        }
        
        /// <summary>
        /// Selected project config parts
        /// </summary>
        public SettingsCollection DefectConfig
        {
            get => _defectConfig;
            set => SetProperty(ref _defectConfig, value);
        }
        
        /// <summary>
        /// Selected project config parts
        /// </summary>
        public SettingsCollection TaskConfig
        {
            get => _taskConfig;
            set => SetProperty(ref _taskConfig, value);
        }
        
        /// <summary>
        /// Selected project config parts
        /// </summary>
        public SettingsCollection ContactConfig
        {
            get => _contactConfig;
            set => SetProperty(ref _contactConfig, value);
        }
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonViewModelBase"/> class with the specified module type.
        /// </summary>
        /// <param name="module">The module type to be used in the view model.</param>
        public CommonViewModelBase(ModuleType module) {
            // Ioc.Default.GetService returns null when the type is not registered, and the next
            // line would then throw NullReferenceException.
            MainViewModel mainView = Ioc.Default.GetService<MainViewModel>();

            Api = mainView.Api;
            ProjectConfig = mainView.ProjectConfig;
            Module = module;
            // Core is indexed by the enum's numeric value, so ModuleType values must line up with
            // the order of sections in Core. An enum value past the end of Core throws here.
            ModuleConfig = mainView.ProjectConfig.Core[(int)module];
            // Defect, contact and task settings are loaded for every module, not just their own,
            // so any view can show those related sections.
            DefectConfig = mainView.ProjectConfig.Core[(int)ModuleType.Defects];
            ContactConfig = mainView.ProjectConfig.Core[(int)ModuleType.Contacts];
            TaskConfig = mainView.ProjectConfig.Core[(int)ModuleType.Tasks];
            IsBusy = new Dictionary<string, ObservableIsBusy>();
            
            // Dictionary.Add throws ArgumentException if IsBusyList contains the same key twice.
            foreach (var item in IsBusyTypes.IsBusyList)
            {
                IsBusy.Add(item, new ObservableIsBusy());
            }
        }
        
        /// <summary>
        /// Asynchronously creates a new instance of an item based on the selected module type.
        /// </summary>
        /// <param name="window">The window containing the new item details.</param>
        /// <returns>A task that represents the asynchronous operation, returning the ID of the created instance.</returns>
        /// <exception cref="NotImplementedException">Thrown when the selected module type is not implemented.</exception>
        public async Task<int> CreateInstance(NewItemWindow window)
        {
            // Each case fills a fresh creation DTO from the window's fields through
            // GetItemItemDto, posts it, and returns the Id of the record the API sends back.
            switch (Module)
            {
                case ModuleType.Applications:
                    NewApplication newApplication = window.GetItemItemDto(new NewApplication());
                    ApplicationDetails appNew = await Api.Applications.Crud.CreateAsync(newApplication);

                    return appNew.Id;
                case ModuleType.UserMigrations:
                    NewUserMigration newUserMigration = window.GetItemItemDto(new NewUserMigration());
                    UserMigrationDetails userMigration = await Api.UserMigrations.Crud.CreateAsync(newUserMigration);

                    return userMigration.Id;
                case ModuleType.Devices:
                    NewDevice newDevice = window.GetItemItemDto(new NewDevice());
                    DeviceDetails device = await Api.Devices.Crud.CreateAsync(newDevice);

                    return device.Id;
                case ModuleType.Mailboxes:
                    NewMailbox newMailbox = window.GetItemItemDto(new NewMailbox());
                    MailboxDetails mailbox = await Api.Mailboxes.Crud.CreateAsync(newMailbox);

                    return mailbox.Id;
                case ModuleType.BespokeModule:
                    NewBespokeMigration newBespoke = window.GetItemItemDto(new NewBespokeMigration());
                    BespokeMigrationDetails bespoke = await Api.Bespoke.Crud.CreateAsync(newBespoke);

                    return bespoke.Id;
                case ModuleType.DeploymentUnits:
                    NewDeploymentUnit newDeploymentUnit = window.GetItemItemDto(new NewDeploymentUnit());
                    DeploymentUnitDetails deploymentunit = await Api.DeploymentUnits.Crud.CreateAsync(newDeploymentUnit);
                    return deploymentunit.Id;
                case ModuleType.Defects:
                    NewDefect newDefect = window.GetItemItemDto(new NewDefect());
                    DefectDetails defect = await Api.Defects.Crud.CreateAsync(newDefect);

                    return defect.Id;
                // ContactDetails is cast to ContactsList to read Id, so the member read is the one
                // visible through ContactsList.
                case ModuleType.Contacts:
                    NewContact newContact = window.GetItemItemDto(new NewContact());
                    ContactDetails contact = await Api.Contacts.Crud.CreateAsync(newContact);
                    return ((ContactsList)contact).Id;
                // ModuleType.Tasks has no case, so creating a task, or any other unlisted module,
                // ends here.
                default:
                    throw new NotImplementedException("CreateInstance: " + Enum.GetName(typeof(ModuleType), Module));
            }
        }
        
        /// <summary>
        /// Asynchronously retrieves an instance of a specified type based on its ID and module type.
        /// </summary>
        /// <typeparam name="T">The type of the instance to retrieve.</typeparam>
        /// <param name="id">The ID of the instance to retrieve.</param>
        /// <returns>Returns the instance of type T.</returns>
        public async Task<T> GetInstanceBase<T>(int id)
        {
            // After fetching, each case copies the module's own key (AppId, MigrationId, DeviceId
            // and so on) into the common Id property. Callers can then read Id without knowing
            // which module they hold.
            switch (Module)
            {
                case ModuleType.Applications:
                    ApplicationDetails appDetails = await Api.Applications.Crud.GetByIdAsync(id);
                    appDetails.Id = appDetails.AppId;

                    // For an object that does not implement IConvertible, Convert.ChangeType
                    // returns it unchanged only when T is exactly its runtime type, and otherwise
                    // throws InvalidCastException. T must therefore match the details class of the
                    // current Module, for example ApplicationDetails when Module is Applications.
                    return (T)Convert.ChangeType(appDetails, typeof(T));
                case ModuleType.UserMigrations:
                    UserMigrationDetails userDetails = await Api.UserMigrations.Crud.GetByIdAsync(id);
                    userDetails.Id = userDetails.MigrationId;

                    return (T)Convert.ChangeType(userDetails, typeof(T));
                case ModuleType.Devices:
                    DeviceDetails deviceDetails = await Api.Devices.Crud.GetByIdAsync(id);
                    deviceDetails.Id= deviceDetails.DeviceId;

                    return (T)Convert.ChangeType(deviceDetails, typeof(T));
                case ModuleType.Mailboxes:
                    MailboxDetails mailboxDetails = await Api.Mailboxes.Crud.GetByIdAsync(id);
                    mailboxDetails.Id= mailboxDetails.MailId;

                    return (T)Convert.ChangeType(mailboxDetails, typeof(T));
                case ModuleType.BespokeModule:
                    BespokeMigrationDetails bespokeDetails = await Api.Bespoke.Crud.GetByIdAsync(id);
                    bespokeDetails.Id = bespokeDetails.BespokeId;

                    return (T)Convert.ChangeType(bespokeDetails, typeof(T));
                case ModuleType.DeploymentUnits:
                    DeploymentUnitDetails deploymentunitDetails = await Api.DeploymentUnits.Crud.GetByIdAsync(id);
                    deploymentunitDetails.Id = deploymentunitDetails.DeployUnitId;
                    return (T)Convert.ChangeType(deploymentunitDetails, typeof(T));
                case ModuleType.Defects:
                    DefectDetails defectDetails = await Api.Defects.Crud.GetByIdAsync(id);
                    defectDetails.Id = defectDetails.DefectId;

                    return (T)Convert.ChangeType(defectDetails, typeof(T));
                case ModuleType.Contacts:
                    // The key is written through the ContactsList view of the object, matching the
                    // cast used to read Id in CreateInstance.
                    ContactDetails contactDetails = await Api.Contacts.Crud.GetByIdAsync(id);
                    ((ContactsList)contactDetails).Id = ((ContactsList)contactDetails).ContactId;

                    return (T)Convert.ChangeType(contactDetails, typeof(T));
                default:
                    throw new NotImplementedException("GetInstanceBase: "+ Enum.GetName(typeof(ModuleType), Module));
            }
        }

        /// <summary>
        /// Asynchronously updates an instance of a specific module type with the provided changes from the user in a UI.
        /// </summary>
        /// <typeparam name="T">The type of the module instance to update.</typeparam>
        /// <param name="details">The details of the module instance to update.</param>
        /// <returns>The updated instance of the module type.</returns>
        protected async Task<T> UpdateInstanceBase<T>(T details)
        {
            // Objects that carry the shared view properties are reset before the update is
            // serialized and sent. Other types are passed on as they are.
            if (details is CommonDetailsViewProperties commonDetails)
            {
                commonDetails.ResetPriorToSerialization();
            }

            switch (Module) {
                case ModuleType.Applications:
                    // Convert.ChangeType here acts as a typed cast. It succeeds only when details'
                    // runtime type is exactly ApplicationDetails, unless that class implements
                    // IConvertible. The other cases follow the same pattern with their own types.
                    ApplicationDetails applicationDetails = (ApplicationDetails)Convert.ChangeType(details, typeof(ApplicationDetails)); //Internval conversion for a typed combine db request 
                    // The result replaces the local variable, so the method returns the object the
                    // API sent back, not the instance the caller passed in.
                    applicationDetails = await Api.Applications.Crud.UpdateAsync(applicationDetails);

                    return (T)Convert.ChangeType(applicationDetails, typeof(T));
                case ModuleType.UserMigrations:
                    UserMigrationDetails userDetails = (UserMigrationDetails)Convert.ChangeType(details, typeof(UserMigrationDetails));
                    userDetails = await Api.UserMigrations.Crud.UpdateAsync(userDetails);

                    return (T)Convert.ChangeType(userDetails, typeof(T));
                case ModuleType.Devices:
                    DeviceDetails deviceDetails = (DeviceDetails)Convert.ChangeType(details, typeof(DeviceDetails));
                    deviceDetails = await Api.Devices.Crud.UpdateAsync(deviceDetails);

                    return (T)Convert.ChangeType(deviceDetails, typeof(T));
                case ModuleType.Mailboxes:
                    MailboxDetails mailboxDetails = (MailboxDetails)Convert.ChangeType(details, typeof(MailboxDetails));
                    mailboxDetails = await Api.Mailboxes.Crud.UpdateAsync(mailboxDetails);

                    return (T)Convert.ChangeType(mailboxDetails, typeof(T));
                case ModuleType.BespokeModule:
                    BespokeMigrationDetails bespokeDetails = (BespokeMigrationDetails)Convert.ChangeType(details, typeof(BespokeMigrationDetails));
                    bespokeDetails = await Api.Bespoke.Crud.UpdateAsync(bespokeDetails);

                    return (T)Convert.ChangeType(bespokeDetails, typeof(T));
                case ModuleType.DeploymentUnits:
                    DeploymentUnitDetails deploymentUnitDetails = (DeploymentUnitDetails)Convert.ChangeType(details, typeof(DeploymentUnitDetails));
                    deploymentUnitDetails = await Api.DeploymentUnits.Crud.UpdateAsync(deploymentUnitDetails);
                    return (T)Convert.ChangeType(deploymentUnitDetails, typeof(T));
                case ModuleType.Defects:
                    DefectDetails defectDetails = (DefectDetails)Convert.ChangeType(details, typeof(DefectDetails));
                    defectDetails = await Api.Defects.Crud.UpdateAsync(defectDetails);

                    return (T)Convert.ChangeType(defectDetails, typeof(T));
                case ModuleType.Contacts:
                    ContactDetails contactDetails = (ContactDetails)Convert.ChangeType(details, typeof(ContactDetails));
                    contactDetails = await Api.Contacts.Crud.UpdateAsync(contactDetails);

                    return (T)Convert.ChangeType(contactDetails, typeof(T));
                // Like the other two methods, any module without a case throws
                // NotImplementedException, and the exception message includes the enum name.
                default:
                    throw new NotImplementedException("UpdateInstanceBase: " + Enum.GetName(typeof(ModuleType), Module));
            }
        }
    }
}
