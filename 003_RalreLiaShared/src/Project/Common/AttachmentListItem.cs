/*
 * Describes one attachment of a project item: the owning project, instance and module ids, file
 * metadata, a download URL and last-modified details, plus a label for display.
 */
using System;

namespace RalreLia.Shared.Project.Common;

public class AttachmentListItem
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public int InstanceId { get; set; }
    public int ModuleId { get; set; }
    public int AttachmentId { get; set; }
    public string AttachmentType { get; set; }
    public string FileNameOrig { get; set; }
    public string Comment { get; set; }
    public string ContentType { get; set; }
    public string FileExtension { get; set; }
    public long? FileSizeKb { get; set; }
    public string DownloadUrl { get; set; }
    public string InternalName { get; set; }
    public string LastModifiedBy { get; set; }
    public DateTime LastModifiedDate { get; set; }
    /// <summary>
    /// A null FileSizeKb leaves the brackets empty: "a.pdf" with 120 gives "a.pdf (120Kb)", and
    /// with null gives "a.pdf (Kb)".
    /// </summary>
    public string DisplayName => $"{FileNameOrig} ({FileSizeKb}Kb)";
}
