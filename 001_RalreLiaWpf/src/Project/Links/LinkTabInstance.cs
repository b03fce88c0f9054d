/*
 * Holds the link options for one numbered link tab shown on an item of a given module, and tells
 * the rest of the app when those options change. The constructor stores the module type and tab
 * number, then ticks a default include option based on that pair. Each include flag setter follows
 * the same pattern: it returns early when the value is unchanged, then raises PropertyChanged,
 * then sends a TriggerAutoLinksViewMsg carrying this tab's number through the default
 * WeakReferenceMessenger. Links and the warning visibility only raise PropertyChanged and send no
 * message.
 */
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Links;
using RalreLia.Wpf.Project.Messages;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RalreLia.Wpf.Project.Links
{
    public class LinkTabInstance : INotifyPropertyChanged
    {
        /// <summary>
        /// ModuleType and TabNumber must be assigned before DefaultTickedOptions runs, because its
        /// switch reads both of them. Each default flag it sets goes through the public setter, so
        /// construction itself sends one TriggerAutoLinksViewMsg per flag it turns on.
        /// PropertyChanged has no handlers yet at this point, so only the messages are sent.
        /// </summary>
        public LinkTabInstance(ModuleType moduleType, int tabNumber) 
        { 
            ModuleType = moduleType;
            TabNumber = tabNumber;
            DefaultTickedOptions();
        }

        /// <summary>
        /// Tabs 1 to 4 each default to one linked module other than the tab's own module. For
        /// example, Devices with tab 1 ticks user links and affinity, which sends two messages for
        /// tab 1. Tab numbers outside 1 to 4, and module types not listed here, leave every flag at
        /// its field initialiser, so only IncludeLinkTags is true.
        /// </summary>
        private void DefaultTickedOptions()
        {
            switch (ModuleType)
            {
                case ModuleType.Applications:
                    switch(TabNumber)
                    {
                        case 1: IncludeUserLinks = true; break;
                        case 2: IncludeDeviceLinks = true; break;
                        case 3: IncludeMailboxLinks = true; break;
                        case 4: IncludeBespokeLinks = true; break;
                    }
                    break;
                case ModuleType.UserMigrations:
                    switch(TabNumber)
                    {
                        case 1: IncludeAppLinks = true; break;
                        // User migrations on the device tab also tick affinity, matching the
                        // Devices module's user tab below.
                        case 2: IncludeDeviceLinks = true; IncludeAffinity = true;  break;
                        case 3: IncludeMailboxLinks = true; break;
                        case 4: IncludeBespokeLinks = true; break;
                    }
                    break;

                case ModuleType.Devices:
                    switch(TabNumber)
                    {
                        case 1: IncludeUserLinks = true; IncludeAffinity = true; break;
                        case 2: IncludeAppLinks = true; break;
                        case 3: IncludeMailboxLinks = true; break;
                        case 4: IncludeBespokeLinks = true; break;
                    }
                    break;

                case ModuleType.Mailboxes:
                    switch(TabNumber)
                    {
                        case 1: IncludeUserLinks = true; break;
                        case 2: IncludeDeviceLinks = true; break;
                        case 3: IncludeAppLinks = true; break;
                        case 4: IncludeBespokeLinks = true; break;
                    }
                    break;

                case ModuleType.BespokeModule:
                    switch(TabNumber)
                    {
                        case 1: IncludeUserLinks = true; break;
                        case 2: IncludeDeviceLinks = true; break;
                        case 3: IncludeAppLinks = true; break;
                        case 4: IncludeMailboxLinks = true; break;
                    }
                    break;
            }
        }

        private void TriggerAutoLinksRefresh()
        {
            // Enabled or disables Link Tabs when options are changed.
            WeakReferenceMessenger.Default.Send(new TriggerAutoLinksViewMsg(TabNumber));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        
        /// <summary>
        /// Backing list for Links. It is only raised as changed when the whole list is replaced, so
        /// adding or removing items in place does not notify bindings.
        /// </summary>
        private List<FullModuleLink> _links;

        public List<FullModuleLink> Links
        {
            get { return _links; }
            // Raises PropertyChanged on every assignment, even when the same list is assigned
            // again, and never sends the auto links message.
            set 
            {
                _links = value;
                OnPropertyChanged();
            }
        }


        // This is the base module of the item instance the collections belong to, it can be one of
        // a limited number of module types that links are allowed to.
        public ModuleType ModuleType { get; set; }
        
        /// <summary>
        /// Used as the payload of every auto links message. Changing it after construction does not
        /// rerun the defaults.
        /// </summary>
        public int TabNumber { get; set; }
        
        
        // If an include options is changed then auto links should be refreshed.

        // For instance in App module and app links are selected, choosing apps the link to 
        // is found based on link groups a:d controls that recalculation
        private bool _includeAppLinks;

        public bool IncludeAppLinks
        {
            get { return _includeAppLinks; }
            set 
            {
                // The equality guard stops a binding that writes back the same value from sending
                // another refresh message.
                if (_includeAppLinks == value)
                    return;
                _includeAppLinks = value;
                OnPropertyChanged();
                // Notifies bindings before sending the refresh, so listeners reacting to the
                // message already see the new value on this instance.
                TriggerAutoLinksRefresh();  
            }
        }

        private bool _includeDeviceLinks;

        public bool IncludeDeviceLinks
        {
            get { return _includeDeviceLinks; }
            set 
            { 
                if(_includeDeviceLinks == value) 
                    return; 
                _includeDeviceLinks = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeUserLinks;

        public bool IncludeUserLinks
        {
            get { return _includeUserLinks; }
            set 
            { 
                if(_includeUserLinks == value) 
                    return; 
                _includeUserLinks = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeMailboxLinks;

        public bool IncludeMailboxLinks
        {
            get { return _includeMailboxLinks; }
            set 
            { 
                if(_includeMailboxLinks == value) 
                    return; 
                _includeMailboxLinks = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeBespokeLinks;

        public bool IncludeBespokeLinks
        {
            get { return _includeBespokeLinks; }
            set 
            { 
                if(_includeBespokeLinks == value) 
                    return; 
                _includeBespokeLinks = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeLinkInfo;

        public bool IncludeLinkInfo
        {
            get { return _includeLinkInfo; }
            set 
            { 
                if(_includeLinkInfo == value) 
                    return; 
                _includeLinkInfo = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }
        /// <summary>
        /// The only include option that starts ticked regardless of module and tab, and no branch
        /// of DefaultTickedOptions touches it.
        /// </summary>
        private bool _includeLinkTags = true;

        public bool IncludeLinkTags
        {
            get { return _includeLinkTags; }
            set 
            { 
                if(_includeLinkTags == value) 
                    return; 
                _includeLinkTags = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeArchiveDeleted;

        public bool IncludeArchiveDeleted
        {
            get { return _includeArchiveDeleted; }
            set 
            { 
                if(_includeArchiveDeleted == value) 
                    return; 
                _includeArchiveDeleted = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includePendingQueue;

        public bool IncludePendingQueue
        {
            get { return _includePendingQueue; }
            set 
            { 
                if(_includePendingQueue == value) 
                    return; 
                _includePendingQueue = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _appPreRationalisation;

        public bool AppPreRationalisation
        {
            get { return _appPreRationalisation; }
            set 
            { 
                if(_appPreRationalisation == value) 
                    return; 
                _appPreRationalisation = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeRejectedLinks;

        public bool IncludeRejectedLinks
        {
            get { return _includeRejectedLinks; }
            set 
            { 
                if(_includeRejectedLinks == value) 
                    return; 
                _includeRejectedLinks = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        private bool _includeAffinity;

        public bool IncludeAffinity
        {
            get { return _includeAffinity; }
            set 
            { 
                if(_includeAffinity == value) 
                    return; 
                _includeAffinity = value;
                OnPropertyChanged();
                TriggerAutoLinksRefresh();
            }
        }

        /// <summary>
        /// Starts collapsed and is only changed by outside code. Its setter has no equality guard
        /// and sends no refresh message.
        /// </summary>
        private Visibility _appSupersededWarningVisibility = Visibility.Collapsed;

        public Visibility AppSupersededWarningVisibility
        {
            get { return _appSupersededWarningVisibility; }
            set 
            { 
                _appSupersededWarningVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter can call this with
        /// no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
