/*
 * Builds a block of PowerShell example text for a data mining report and shows it in the window's
 * syntax editor. Init must be called after construction: it sets the report name, joins a header
 * and three generated sections, registers C# classification and folding taggers, then assigns the
 * text as the editor's document. Lines starting with "##" are PowerShell comments.
 */
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;



namespace RalreLia.Wpf.View.Reporting.Support;

public partial class DataMiningToPowerShellWindow : ProjectWindowBase
{
    public DataMiningToPowerShellWindow()
    {
        InitializeComponent();
    }

    public void Init(DataMiningReport report)
    {
        this.ReportName.Text = report.ReportDescription.ReportName;

        var content = "## Welcome message... todo.. \r\n";

        // Each section already ends in a CRLF, so the extra pair leaves a blank line between
        // sections.
        content += this.DmrById(report) + "\r\n\r\n";
        content += this.DmrConcise(report) + "\r\n\r\n";
        content += this.DmrVerbose(report) + "\r\n\r\n";

        this.Editor.TaggersRegistry.RegisterTagger<ClassificationTag>(new CSharpTagger(this.Editor));
        this.Editor.TaggersRegistry.RegisterTagger<FoldingRegionTag>(new CSharpFoldingTagger(this.Editor));

        this.Editor.Document = new TextDocument(content);
    }


    #region Create PowerShell-Script
    private string DmrById(DataMiningReport report)
    {
        var content = "## DMR by Id, how to run the DMR in the shortest one line possible.\r\n";

        // An Id of 0 is taken to mean the report is unsaved, so only the comment lines are
        // returned and no command is written.
        if (report.ReportDescription.ReportId == 0)
        {
            content += "## Save DMR first and then open this window again to see this option.\r\n";
            return content;
        }

        // For example, ReportId 42 yields "$dmr = Get-MSDataminingReportById -ReportId 42".
        content += $"$dmr = Get-MSDataminingReportById -ReportId {report.ReportDescription.ReportId}\r\n";

        return content;
    }

    private string DmrConcise(DataMiningReport report)
    {
        var content = "## Concise DMRs.\r\n";

        // This command text is fixed and does not depend on the report passed in.
        content += " Get-MSDataminingReport -Module Applications -All $true -Options @(\"all-detail-fields\", \"all-custom-fields-discovery\")\r\n";
        return content;
    }

    private string DmrVerbose(DataMiningReport report)
    {
        var content = "## Verbose DMRs.\r\n";

        // Builds a blueprint column for folder 103 and passes it to Get-MSDataminingReport through
        // -BlueprintColumns.
        content += "\r\n$readyTier = New-MSReadinessTier -Module Applications \r\n$bpTier = New-MSBlueprintColumn -Module Applications -ColumnName 'BP_Path' -BlueprintFolderIds @(103) -TrimToFolderBlueprint $false -AllOnOneLine $false -TrimToFolderDepth 0\r\n$rpt = Get-MSDataminingReport -Module Applications -All $true -HeaderFormat InternalName -Fields @('Id') -BlueprintColumns @($bpTier)\r\n";
   
        return content;
    }
    #endregion


    private void Close_Click(object sender, EventArgs e)
    {
        base.Close();
    }
}
