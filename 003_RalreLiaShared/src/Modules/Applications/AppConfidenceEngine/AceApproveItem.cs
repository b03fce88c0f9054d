namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// The confidence engine's recommendation for one application: for each value the current one
    /// and the recommended ("To") one, and whether the user approves taking it. A Delta is true
    /// when the two differ.
    /// </summary>
    public class AceApproveItem
    {
        public int AppId { get; set; }

        public string AppVendor { get; set; }
        public string AppVendorTo { get; set; }
        public string AppName { get; set; }
        public string AppNameTo { get; set; }
        public string AppVersion { get; set; }
        public string AppVersionTo { get; set; }
        public string AppEdition { get; set; }
        public string AppEditionTo { get; set; }
        public string AceCategory { get; set; }
        public string AceCategoryTo { get; set; }
        public string AceDescription { get; set; }
        public string AceDescriptionTo { get; set; }
        public string AppStatus { get; set; }
        public AppStatusToEnum AppStatusToEnum { get; set; }

        public bool AppVendorDelta => Differs(AppVendor, AppVendorTo);
        public bool AppNameDelta => Differs(AppName, AppNameTo);
        public bool AppVersionDelta => Differs(AppVersion, AppVersionTo);
        public bool AppEditionDelta => Differs(AppEdition, AppEditionTo);
        public bool AceCategoryDelta => Differs(AceCategory, AceCategoryTo);
        public bool AceDescriptionDelta => Differs(AceDescription, AceDescriptionTo);
        public bool AppStatusDelta => AppStatusToEnum != AppStatusToEnum.NotSet && !string.Equals(AppStatus, AppStatusToEnum.ToString());

        public bool AnyDelta => AppVendorDelta || AppNameDelta || AppVersionDelta || AppEditionDelta || AceCategoryDelta || AceDescriptionDelta || AppStatusDelta;

        public bool ApproveAppVendor { get; set; }
        public bool ApproveAppName { get; set; }
        public bool ApproveAppVersion { get; set; }
        public bool ApproveAppEdition { get; set; }
        public bool ApproveAceCategory { get; set; }
        public bool ApproveAceDescription { get; set; }
        public bool ApproveStatus { get; set; }

        public bool AnyApprovals()
        {
            return ApproveAppVendor || ApproveAppName || ApproveAppVersion || ApproveAppEdition || ApproveAceCategory || ApproveAceDescription || ApproveStatus;
        }

        /// <summary>
        /// A recommendation counts only when it is given; a blank "To" value changes nothing.
        /// </summary>
        private static bool Differs(string current, string to)
        {
            return !string.IsNullOrWhiteSpace(to) && !string.Equals(current ?? "", to);
        }
    }
}
