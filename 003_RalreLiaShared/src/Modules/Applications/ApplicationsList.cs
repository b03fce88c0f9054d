/*
 * Flat row shape for an application grid: counts of linked items plus the application's identity,
 * naming, version, packaging and deploy-unit scheduling fields. The data contract gives each
 * member a short serialized name. Most members set EmitDefaultValue to false, so zeros, nulls and
 * false values are left out of the output and come back as type defaults when read.
 * SupersededByLabel has no data member attribute and is derived from SupersededBy, SupersededTo
 * and AppId each time it is read rather than serialized.
 */
using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Common;

namespace RalreLia.Shared.Modules.Applications
{
    [DataContract]
    public class ApplicationsList : CommonGridViewProperties, IModuleBase, IModuleLockArchiveDelete, IId, ILinkCounts, IDeployUnitSlotInfo
    {
        /// <summary>
        /// The count members are omitted from output when they are 0, so a missing count reads back
        /// as 0.
        /// </summary>
        [DataMember(Name = "ca", EmitDefaultValue = false)]
        public int AppCount { get; set; }

        [DataMember(Name = "cu", EmitDefaultValue = false)]
        public int UserCount { get; set; }

        [DataMember(Name = "cd", EmitDefaultValue = false)]
        public int DeviceCount { get; set; }

        [DataMember(Name = "cm", EmitDefaultValue = false)]
        public int MailboxCount { get; set; }

        [DataMember(Name = "cb", EmitDefaultValue = false)]
        public int BespokeCount { get; set; }

        [DataMember(Name = "tc", EmitDefaultValue = false)]
        public int TaskCount { get; set; }

        [DataMember(Name = "dc", EmitDefaultValue = false)]
        public int DefectCount { get; set; }

        /// <summary>
        /// The record id is serialized under "id", while every other member uses a short code.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int AppId { get; set; }
        
        [DataMember(Name = "a", EmitDefaultValue = false)]
        public int? SupersededBy { get; set; }

        [DataMember(Name = "a1", EmitDefaultValue = false)]
        public string SupersededTo { get; set; }

        /// <summary>
        /// Serializers that follow the data contract skip this member. Its value is empty when
        /// there is no successor or the successor is the row itself; otherwise it is SupersededTo,
        /// which can be null.
        /// </summary>
        public string SupersededByLabel
        {
            get
            {
                if (SupersededBy == null)
                {
                    return "";
                }

                if (SupersededBy == AppId)
                {
                    // it's the currrent Id so don't show
                    return "";
                }

                return SupersededTo;
            }
        }

        [DataMember(Name = "b", EmitDefaultValue = false)]
        public string CustomerId { get; set; }

        [DataMember(Name = "c", EmitDefaultValue = false)]
        public string AppName { get; set; }

        [DataMember(Name = "d", EmitDefaultValue = false)]
        public string AppVendor { get; set; }

        [DataMember(Name = "e", EmitDefaultValue = false)]
        public string AppVersion { get; set; }

        /// <summary>
        /// The version parts are nullable here as in the details model. A null part is left out of
        /// the output, while 0 is written.
        /// </summary>
        [DataMember(Name = "v1", EmitDefaultValue = false)]
        public int? VersionMajor { get; set; }

        [DataMember(Name = "v2", EmitDefaultValue = false)]
        public int? VersionMinor { get; set; }

        [DataMember(Name = "v3", EmitDefaultValue = false)]
        public int? VersionBuild { get; set; }

        [DataMember(Name = "v4", EmitDefaultValue = false)]
        public int? VersionRevision { get; set; }

        [DataMember(Name = "f", EmitDefaultValue = false)]
        public string AppStatus { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a status id of 0 is left out of the output and reads back
        /// as 0.
        /// </summary>
        [DataMember(Name = "f1", EmitDefaultValue = false)]
        public int AppStatusId { get; set; }

        [DataMember(Name = "g", EmitDefaultValue = false)]
        public string AlsoKnownAs { get; set; }
        [DataMember(Name = "g1", EmitDefaultValue = false)]
        public string AceCategory { get; set; }
        /// <summary>
        /// Unlike most members, this one has EmitDefaultValue at its default, so false is still
        /// written under "g3".
        /// </summary>
        [DataMember(Name = "g3")]
        public bool AceMagnet { get; set; }

        [DataMember(Name = "h", EmitDefaultValue = false)]
        public string AppEdition { get; set; }
        /// <summary>
        /// Also has EmitDefaultValue at its default, so a null InTuneId is still written under
        /// "g2".
        /// </summary>
        [DataMember(Name = "g2")]
        public string InTuneId { get; set; }

        [DataMember(Name = "e1", EmitDefaultValue = false)]
        public string Email { get; set; }

        [DataMember(Name = "e2", EmitDefaultValue = false)]
        public string Email2 { get; set; }

        [DataMember(Name = "i", EmitDefaultValue = false)]
        public string OwnedByDisplayName { get; set; }

        [DataMember(Name = "j", EmitDefaultValue = false)]
        public string PackagedByDisplayName { get; set; }


        /// <summary>
        /// A null DeployUnitId is left out of the output. The deploy-unit members use the codes du1
        /// to du14, and du12 is declared ahead of du11.
        /// </summary>
        [DataMember(Name = "du1", EmitDefaultValue = false)]
        public int? DeployUnitId { get; set; }

        [DataMember(Name = "du2", EmitDefaultValue = false)]
        public string DeployUnit { get; set; }

        [DataMember(Name = "du3", EmitDefaultValue = false)]
        public string DuShortLocation { get; set; }

        [DataMember(Name = "du4", EmitDefaultValue = false)]
        public DateTime? DeployUnitSlotStart { get; set; }

        [DataMember(Name = "du5", EmitDefaultValue = false)]
        public DateTime? DeployUnitSlotEnd { get; set; }

        /// <summary>
        /// These bools are written only when true; a missing value reads back as false.
        /// </summary>
        [DataMember(Name = "du6", EmitDefaultValue = false)]
        public bool SelfScheduleIsLocked { get; set; }

        [DataMember(Name = "du7", EmitDefaultValue = false)]
        public bool AllowExpiredSelfSchedule { get; set; }

        [DataMember(Name = "du8", EmitDefaultValue = false)]
        public bool IsSchedulingException { get; set; }

        [DataMember(Name = "du9", EmitDefaultValue = false)]
        public string ExtSelfScheduleLink { get; set; }

        [DataMember(Name = "du10", EmitDefaultValue = false)]
        public string ExtSelfScheduleStatus { get; set; }
        [DataMember(Name = "du12", EmitDefaultValue = false)]
        public string ExtSelfScheduleSlotNote { get; set; }

        [DataMember(Name = "du11", EmitDefaultValue = false)]
        public DateTime? DeployUnitStartDate { get; set; }

        [DataMember(Name = "du13", EmitDefaultValue = false)]
        public DateTime? DeployUnitUtcSlotStart { get; set; }

        [DataMember(Name = "du14", EmitDefaultValue = false)]
        public DateTime? DeployUnitUtcSlotEnd { get; set; }

        [DataMember(Name = "k", EmitDefaultValue = false)]
        public DateTime? EndOfLifeDate { get; set; }
        [DataMember(Name = "l", EmitDefaultValue = false)]
        public DateTime? WarrantyDate { get; set; }
        [DataMember(Name = "m", EmitDefaultValue = false)]
        public DateTime? RequiredDate { get; set; }
        [DataMember(Name = "n", EmitDefaultValue = false)]
        public string PackageVersion { get; set; }
        /// <summary>
        /// These are nullable here but plain ints in the details model, so a 0 copied in from there
        /// is still written, while null is left out.
        /// </summary>
        [DataMember(Name = "o", EmitDefaultValue = false)]
        public int? PkgVerMajor { get; set; }
        [DataMember(Name = "p", EmitDefaultValue = false)]
        public int? PkgVerMinor { get; set; }
        [DataMember(Name = "q", EmitDefaultValue = false)]
        public int? PkgVerPatch { get; set; }
        /// <summary>
        /// IsCoreApp and IsStoreApp are written only when true.
        /// </summary>
        [DataMember(Name = "q1", EmitDefaultValue = false)]
        public bool IsCoreApp { get; set; }
        [DataMember(Name = "q2", EmitDefaultValue = false)]
        public bool IsStoreApp { get; set; }
        [DataMember(Name = "r", EmitDefaultValue = false)]
        public string Priority { get; set; }
        [DataMember(Name = "s", EmitDefaultValue = false)]
        public string PackagingSite { get; set; }
        [DataMember(Name = "t", EmitDefaultValue = false)]
        public string PackageType { get; set; }
        [DataMember(Name = "u", EmitDefaultValue = false)]
        public string Localisation { get; set; }
        [DataMember(Name = "v", EmitDefaultValue = false)]
        public string Language { get; set; }
        [DataMember(Name = "w", EmitDefaultValue = false)]
        public string Complexity { get; set; }
        [DataMember(Name = "x", EmitDefaultValue = false)]
        public string Architecture { get; set; }
    }
}
