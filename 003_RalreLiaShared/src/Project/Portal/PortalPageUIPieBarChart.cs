/*
 * Renders a chart as an empty div plus a script that calls jQuery's kendoChart on that div. The
 * chart settings are written into a JavaScript object through one string.Format template. The
 * series data slot holds a bracketed MS-DMR token built from the report id or name, Scope, and the
 * column, filter and row-limit settings. With no report set, a warning alert is rendered instead,
 * and both paths end in AddBaseWrapper.
 */
using RalreLia.Shared.Extensions;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;


namespace RalreLia.Shared.Project.Portal
{
    public class PortalPageUIPieBarChart : PortalPageUIElementBase
    {      
        public string Title { get; set; }
        public string TitlePosition { get; set; }
        public string ChartType { get; set; }
        public string CategoryColumn { get; set; }
        public string ValueColumn { get; set; }
        public string ColourColumn { get; set; }
        public string ValueGroupBy { get; set; }
        public int? SelectTopXRows { get; set; }
        public bool LegendVisible { get; set; }
        public bool LabelsVisible { get; set; }
        public string LabelsBackground { get; set; }
        public string LabelsTemplate { get; set; }
        public bool TooltipsVisible { get; set; }
        public string TooltipsTemplate { get; set; }

        public int? ReportId { get; set; }
        public string ReportName { get; set; }
        public string Scope { get; set; }

        public string Filter { get; set; }

        public override string ToHtml()
        {

            // A new GUID is made on every call and used both as the div id ({0}) and in the jQuery
            // selector ({9}), so each render targets its own div.
            var chartDivId = Guid.NewGuid().ToString();
            // ChartType must not be null, since Equals is called on it. Example: "h-bar" becomes
            // type: "bar", and "pie" becomes type: "pie",. "v-bar" becomes empty, so no type line
            // is written.
            string htmlChartType = ChartType;
            if (htmlChartType.Equals("h-bar", StringComparison.OrdinalIgnoreCase))
            {
                htmlChartType = "bar";
            }

            if (htmlChartType.Equals("v-bar", StringComparison.OrdinalIgnoreCase))
            {
                htmlChartType = "";
            }

            if (!string.IsNullOrWhiteSpace(htmlChartType))
            {
                htmlChartType = "type: \""+htmlChartType+"\",";
            }

            // A non-blank column becomes color: "Col" at {19}, the last series property. The
            // untrimmed ColourColumn also goes into the token at {6}.
            string htmlColorColumn = ColourColumn.TrimSafe();
            if (!string.IsNullOrWhiteSpace(htmlColorColumn))
            {
                htmlColorColumn = "color: \"" + htmlColorColumn + "\"";
            }


      


            string reportId = "";
            // ReportId > 0 on a nullable int is false when ReportId is null, so a null or
            // non-positive id falls through to ReportName. Example: ReportId 12 gives "12", while
            // ReportId null with ReportName "Sales" gives "Sales".
            if (ReportId > 0)
            {
                reportId = ReportId.ToString();
            }
            else if (!string.IsNullOrWhiteSpace(ReportName))
            {
                reportId = ReportName.ToString();                
            }
            else
            {
                string chtml= "<div class=\"alert alert-warning\" role=\"alert\">Chart: No Report Id / Name has been set</div>";
                // Returns early, so no script or token is emitted.
                return AddBaseWrapper(chtml);
            }

           



            // This is a verbatim string, so doubled quotes are literal quotes. Doubled braces are
            // literal braces that string.Format turns into single braces. {0} to {19} map in order
            // to the twenty arguments below.
            string html = @"

                <div id=""{0}""></div>
                <script>
                    var seriesData = [MS-DMR-{1}-{2}-AsChartData-Args{{CategoryColumn:{3};ValueColumn:{4};ValueGroupBy:{5};ColourColumn:{6};Filter:{7};TopXRows:{8}}}];

                    $(""#{9}"").kendoChart({{
                        title: {{
                            position: ""{10}"",
                            text: ""{11}""
                        }},
                        legend: {{
                            visible: {12}
                        }},
                        seriesDefaults: {{
                            labels: {{
                                visible: {13},
                                background: ""{14}"",
                                template: ""{15}"",
                                smartLabels: {{
                                    enabled: true,
                                    skipOverlap: true
                                }}
                            }}
                        }},
                        tooltip: {{
                            visible: {16},
                            format: ""{17}""
                        }},
                        dataSource:{{
                            data: seriesData
                        }},
                        series: [{{
                           {18}
                            field: ""value"",
                            categoryField: ""category"",                            
                            {19}
                        }}]
                    }});
                </script> ";

            // Null strings format as empty text, and a null SelectTopXRows gives 0. The booleans
            // are lowercased from "True"/"False" into the JavaScript literals true and false.
            html = string.Format(html,
                chartDivId,
                reportId,
                Scope,
                CategoryColumn,
                ValueColumn,
                ValueGroupBy,
                ColourColumn,
                Filter,
                SelectTopXRows??0,
                chartDivId,
                TitlePosition,
                Title,
                LegendVisible.ToString().ToLower(),
                LabelsVisible.ToString().ToLower(),
                LabelsBackground,
                LabelsTemplate,
                TooltipsVisible.ToString().ToLower(),
                TooltipsTemplate,
                htmlChartType,
                htmlColorColumn
            
            );


            return AddBaseWrapper(html);
        }
    }
}
