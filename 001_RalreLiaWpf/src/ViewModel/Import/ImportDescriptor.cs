/*
 * Represents one column of an import source as a row in a mapping grid. It carries the column's
 * position, name and two sample values, and holds sixteen independent field-mapping slots that a
 * user can assign, each of which may be null. The Ignore setter and every mapping setter recompute
 * RowIndicatorStatus, so the row indicator stays in step with each edit without the view having to
 * ask for it. All change notifications go through one PropertyChanged event, raised by property
 * name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Wpf.ViewModel.Import
{
    public class ImportDescriptor : INotifyPropertyChanged
    {
        /// <summary>
        /// When true, forces RowIndicatorStatus to 2 whatever mappings are set; the mappings
        /// themselves are kept.
        /// </summary>
        private bool _ignore;
        /// <summary>
        /// Backing fields for the sixteen mapping slots; null means the slot is unassigned.
        /// </summary>
        private ImportFieldMapping _detailField;
        private ImportFieldMapping _specialField;
        private ImportFieldMapping _discoveryField;
        private ImportFieldMapping _customTab1Field;
        private ImportFieldMapping _customTab2Field;
        private ImportFieldMapping _connectorField;
        private ImportFieldMapping _servicePlanField;
        private ImportFieldMapping _hiddenTabField;
        private ImportFieldMapping _appLinkField;
        private ImportFieldMapping _userLinkField;
        private ImportFieldMapping _deviceLinkField;
        private ImportFieldMapping _mailLinkField;
        private ImportFieldMapping _bespokeLinkField;
        private ImportFieldMapping _specialLinkField;
        private ImportFieldMapping _surveyField;
        private ImportFieldMapping _surveyCustomFormField;

        public bool Ignore
        {
            get { return _ignore; }
            // Status is recomputed before Ignore's own notification, so listeners hear
            // RowIndicatorStatus change first; the mapping setters use the opposite order.
            set
            {
                _ignore = value;
                CalcRowIndicatorStatus();
                OnPropertyChanged(nameof(Ignore));
            }
        }
        /// <summary>
        /// These four are plain auto-properties that raise no PropertyChanged, so later changes to
        /// them are not announced to a bound view.
        /// </summary>
        public int ColumnIndex { get; set; }
        public string ImportColumnName { get; set; }
        public string SampleData1 { get; set; }
        public string SampleData2 { get; set; }
        public ImportFieldMapping DetailField
        {
            get { return _detailField; }
            // Each mapping setter stores the value, announces it, then recomputes the status;
            // assigning null clears the slot and can drop the status back to 0.
            set
            {
                _detailField = value;
                OnPropertyChanged(nameof(DetailField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping SpecialField
        {
            get { return _specialField; }
            set
            {
                _specialField = value;
                OnPropertyChanged(nameof(SpecialField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping DiscoveryField
        {
            get { return _discoveryField; }
            set
            {
                _discoveryField = value;
                OnPropertyChanged(nameof(DiscoveryField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping CustomTab1Field
        {
            get { return _customTab1Field; }
            set
            {
                _customTab1Field = value;
                OnPropertyChanged(nameof(CustomTab1Field));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping CustomTab2Field
        {
            get { return _customTab2Field; }
            set
            {
                _customTab2Field = value;
                OnPropertyChanged(nameof(CustomTab2Field));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping ConnectorField
        {
            get { return _connectorField; }
            set
            {
                _connectorField = value;
                OnPropertyChanged(nameof(ConnectorField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping ServicePlanField
        {
            get { return _servicePlanField; }
            set
            {
                _servicePlanField = value;
                OnPropertyChanged(nameof(ServicePlanField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping HiddenTabField
        {
            get { return _hiddenTabField; }
            set
            {
                _hiddenTabField = value;
                OnPropertyChanged(nameof(HiddenTabField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping AppLinkField
        {
            get { return _appLinkField; }
            set
            {
                _appLinkField = value;
                OnPropertyChanged(nameof(AppLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping UserLinkField
        {
            get { return _userLinkField; }
            set
            {
                _userLinkField = value;
                OnPropertyChanged(nameof(UserLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping DeviceLinkField
        {
            get { return _deviceLinkField; }
            set
            {
                _deviceLinkField = value;
                OnPropertyChanged(nameof(DeviceLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping MailLinkField
        {
            get { return _mailLinkField; }
            set
            {
                _mailLinkField = value;
                OnPropertyChanged(nameof(MailLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping BespokeLinkField
        {
            get { return _bespokeLinkField; }
            set
            {
                _bespokeLinkField = value;
                OnPropertyChanged(nameof(BespokeLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping SpecialLinkField
        {
            get { return _specialLinkField; }
            set
            {
                _specialLinkField = value;
                OnPropertyChanged(nameof(SpecialLinkField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping SurveyField
        {
            get { return _surveyField; }
            set
            {
                _surveyField = value;
                OnPropertyChanged(nameof(SurveyField));
                CalcRowIndicatorStatus();
            }
        }
        public ImportFieldMapping SurveyCustomFormField
        {
            get { return _surveyCustomFormField; }
            set
            {
                _surveyCustomFormField = value;
                OnPropertyChanged(nameof(SurveyCustomFormField));
                CalcRowIndicatorStatus();
            }
        }
        /// <summary>
        /// 	<para>
        /// 0 = Normal
        /// </para>
        /// 	<para>
        /// 1 = Mapped
        /// </para>
        /// 	<para>
        /// 2 = Ignored
        /// </para>
        /// </summary>
        public int RowIndicatorStatus { get; set; }

        /// <summary>
        /// Rebuilds the status from scratch on every call. It starts at 0, sets 1 if any of the
        /// sixteen slots is non-null with a non-empty DisplayName, then lets Ignore override with
        /// 2. DisplayName always contains at least " ()", so the emptiness test never fails for a
        /// non-null mapping, and in practice any assigned mapping counts. Example: with SurveyField
        /// set and Ignore false, the result is 1. Setting Ignore true gives 2, and clearing both
        /// Ignore and SurveyField gives 0.
        /// </summary>
        private void CalcRowIndicatorStatus()
        {
            // Resetting first makes the result depend only on current values, so removing the last
            // mapping returns the row to 0.
            RowIndicatorStatus = 0;

            // Check if any field is mapped
            if (DetailField != null && !string.IsNullOrEmpty(DetailField.DisplayName))
            {
                // Later checks only ever set the same value, so the order of slot checks does not
                // affect the result.
                RowIndicatorStatus = 1;
            }

            if (SpecialField != null && !string.IsNullOrEmpty(SpecialField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (DiscoveryField != null && !string.IsNullOrEmpty(DiscoveryField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (CustomTab1Field != null && !string.IsNullOrEmpty(CustomTab1Field.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (CustomTab2Field != null && !string.IsNullOrEmpty(CustomTab2Field.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (ConnectorField != null && !string.IsNullOrEmpty(ConnectorField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (ServicePlanField != null && !string.IsNullOrEmpty(ServicePlanField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (HiddenTabField != null && !string.IsNullOrEmpty(HiddenTabField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (AppLinkField != null && !string.IsNullOrEmpty(AppLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (UserLinkField != null && !string.IsNullOrEmpty(UserLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (DeviceLinkField != null && !string.IsNullOrEmpty(DeviceLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (MailLinkField != null && !string.IsNullOrEmpty(MailLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (BespokeLinkField != null && !string.IsNullOrEmpty(BespokeLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (SpecialLinkField != null && !string.IsNullOrEmpty(SpecialLinkField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (SurveyField != null && !string.IsNullOrEmpty(SurveyField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            if (SurveyCustomFormField != null && !string.IsNullOrEmpty(SurveyCustomFormField.DisplayName))
            {
                RowIndicatorStatus = 1;
            }

            // Override with ignore status
            if (Ignore)
            {
                // Applied last, so an ignored column reports 2 even while mappings remain
                // assigned.
                RowIndicatorStatus = 2;
            }
            // Raised on every recompute, even when the value is unchanged. The RowIndicatorStatus
            // setter raises nothing itself, so this is the only place its changes are announced.
            OnPropertyChanged(nameof(RowIndicatorStatus));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when no handler is attached; every setter
            // here passes its name explicitly rather than relying on the caller-name default.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
