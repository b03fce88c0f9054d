/*
 * Holds the definition of a data-mining report (tiers, extra column sets, column lists, layouts,
 * filter and UI state) as a JSON-serializable object. The constructors pre-build nearly every
 * nested object and list. Tidy normalizes the text fields and data source before use. Signature
 * derives a SHA-256 fingerprint from the ToJson output, so both depend on the same serialized
 * form.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting.Support;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace RalreLia.Shared.Project.Reporting
{
    public class DataMiningReport

    {
        public int AsyncId { get; set; }
        public DataminingReportDescription ReportDescription { get; set; }
        public DataMiningTier TopTier { get; set; }
        public ReportDataSource DataSource { get; set; }
        public List<DataMiningTier> AdditionalTiers { get; set; }
        public List<ReadinessTier> ReadinessTiers { get; set; }
        public List<ExpressionColumn> ExpressionColumns { get; set; }
        public List<WebButtonColumn> WebButtonColumns { get; set; }
        public List<BlueprintColumn> BlueprintColumns { get; set; }
        public TimeInProcessTier TimeInProcessTier { get; set; }
        public string OnlyColumnsList { get; set; }
        public string RemoveColumnsList { get; set; }
        public string OrderColumnsList { get; set; }
        public List<LayoutColumn> ColumnLayouts { get; set; }
        public DataminingUIState UIState { get; set; }
        public DrmSubFilter SubFilterBy { get; set; }
        public bool RequireSecureWebFilter { get; set; }
        /// <summary>
        /// Creates an empty report with a placeholder name; every list and nested object is created
        /// except TimeInProcessTier and OnlyColumnsList, which stay null.
        /// </summary>
        public DataMiningReport()
        {
            ReportDescription = new DataminingReportDescription { ReportName = "New Datamining Report" };
            TopTier = new DataMiningTier();
            DataSource = new ReportDataSource();
            AdditionalTiers = new List<DataMiningTier>();
            ReadinessTiers = new List<ReadinessTier>();
            ExpressionColumns = new List<ExpressionColumn>();
            WebButtonColumns = new List<WebButtonColumn>();
            BlueprintColumns = new List<BlueprintColumn>();
            ColumnLayouts = new List<LayoutColumn>();
            RemoveColumnsList = "";
            OrderColumnsList = "";
            SubFilterBy = new DrmSubFilter();
            UIState = new DataminingUIState();
        }
        /// <summary>
        /// Same setup as the parameterless constructor, but TopTier carries the module id that Tidy
        /// uses to build a fallback report name.
        /// </summary>
        public DataMiningReport(int moduleId)
        {
            ReportDescription = new DataminingReportDescription { ReportName = "New Datamining Report" };
            TopTier = new DataMiningTier { ModuleId = moduleId };
            DataSource = new ReportDataSource();
            AdditionalTiers = new List<DataMiningTier>();
            ReadinessTiers = new List<ReadinessTier>();
            ExpressionColumns = new List<ExpressionColumn>();
            WebButtonColumns = new List<WebButtonColumn>();
            BlueprintColumns = new List<BlueprintColumn>();
            ColumnLayouts = new List<LayoutColumn>();
            RemoveColumnsList = "";
            OrderColumnsList = "";
            SubFilterBy = new DrmSubFilter();
            UIState = new DataminingUIState();
        }
        /// <summary>
        /// Expects ReportDescription and TopTier to be non-null, since both are dereferenced
        /// without checks; DataSource alone is recreated when null before its own Tidy runs.
        /// </summary>
        public void Tidy()
        {
            ReportDescription.ReportName = ReportDescription.ReportName.TrimSafe();
            ReportDescription.Description = ReportDescription.Description.TrimSafe();
            if (String.IsNullOrWhiteSpace(ReportDescription.ReportName))
            {
                // Casting the id to the enum and calling ToString gives the member name plus
                // "Report"; an id with no named member gives its digits instead, so 7 becomes
                // "7Report".
                ReportDescription.ReportName = ((Enum.ModuleType)TopTier.ModuleId).ToString() + "Report";
            }
            if (DataSource == null) { DataSource = new ReportDataSource(); }
            DataSource.Tidy();
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the indented JSON, so any change to any serialized property,
        /// including AsyncId or UIState, yields a different signature.
        /// </summary>
        public string Signature()
        {
            var json = ToJson();
            var builder = new StringBuilder();
            using (var hasher = SHA256.Create())
            {
                var encoding = Encoding.UTF8;
                foreach (var b in hasher.ComputeHash(encoding.GetBytes(json)))
                {
                    // The "x2" format pads each byte to two lower-case hex digits (10 becomes
                    // "0a"), so the 32-byte hash always gives a 64-character string.
                    builder.Append(b.ToString("x2"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Signature is built on this output, so changing the formatting or serializer settings
        /// changes every report's signature.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
