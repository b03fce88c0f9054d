/*
 * Renders a report as a card whose body holds a bracketed MS-DMR token. The token names the report
 * by id or name, then the scope, then an Args block of semicolon-ended TableStyle, Columns, Filter
 * and TopRows entries. A positive ReportId takes precedence over ReportName; with neither set, a
 * warning alert is returned instead. The title header is inserted last through a placeholder.
 */
using RalreLia.Shared.Extensions;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{

    public class PortalPageUIDataminingReport : PortalPageUIElementBase
    {


        public string Title { get; set; }
        public int? ReportId { get; set; }
        public string ReportName { get; set; }
        public bool Compact { get; set; }
        public int? SelectTopXRows { get; set; }
        public bool AsJsTable { get; set; }

        public bool AsJsFilterRow { get; set; }

        // Extra / overrides of dataming report
        public string Scope { get; set; }
        public string Columns { get; set; }  // Column filter / order
        public string Filter { get; set; }    // Data filter

        public string BootstrapStyle { get; set; }  //css class

        public override string ToHtml()
        {

            // Each optional part ends in ';' so the parts can be concatenated directly, and a
            // blank value contributes nothing.
            string columns = "";
            if (!string.IsNullOrWhiteSpace(Columns))
            {
                columns = $"Columns:{Columns};";
            }

            string filter = "";
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                filter = $"Filter:{Filter};";
            }

            string topRows = "";

            // Only a positive row count is passed; null or 0 omits TopRows.
            if (SelectTopXRows != null && SelectTopXRows > 0)
            {
                topRows = $"TopRows:{SelectTopXRows};";
            }

            // For example, Compact with BootstrapStyle "table-striped" and AsJsTable gives
            // "table-sm table-striped asJsTable". Without Compact the string starts with a space.
            string tableStyles = Compact ? "table-sm" : "";

            if (!string.IsNullOrWhiteSpace(BootstrapStyle))
            {
                tableStyles += " " + BootstrapStyle.TrimSafe();
            }

            tableStyles += AsJsTable ? " asJsTable" : "";
            tableStyles += AsJsFilterRow ? " asJsFilterRow" : "";

            string html;

            if (ReportId != null && ReportId > 0)
            {

                // Doubled braces emit literal braces here; ReportId 5 with Scope "X", Compact set
                // and no other parts gives [MS-DMR-5-X-AsTable-Args{TableStyle:table-sm;}].
                html = $@"<div class=""card"">
                %DMR_Title%
                <div class=""card-body"">
                 [MS-DMR-{ReportId}-{Scope}-AsTable-Args{{TableStyle:{tableStyles};{ columns + filter + topRows}}}]
                </div>
               </div>";

            }
            else if (!string.IsNullOrWhiteSpace(ReportName))
            {

                // This is the same token layout keyed by ReportName, built by concatenation, so
                // single braces are literal. A null Scope leaves an empty segment between the
                // hyphens.
                html = @"<div class=""card"">
                %DMR_Title%
                <div class=""card-body"">
                 [MS-DMR-" + ReportName + "-" + Scope + "-AsTable-Args{TableStyle:" + tableStyles + ";" + columns + filter + topRows + @"}]
                </div>
               </div>";
            }
            else
            {
                // The alert has no %DMR_Title% placeholder, so Title never appears with it.
                html = "<div class=\"alert alert-warning\" role=\"alert\">DMR: No Report Id / Name has been set</div>";
            }


            string titleHtml = "";

            if (!string.IsNullOrWhiteSpace(Title))
            {
                titleHtml = "<h5 class=\"card-header\">" + Title + "</h5>";
            }


            html = html.Replace("%DMR_Title%", titleHtml);

            return AddBaseWrapper(html);
        }




    }
}
