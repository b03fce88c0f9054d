using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// An email template of a module. A builder email keeps its layout as email-builder JSON in
    /// TemplateBodyText; otherwise the body is HTML. Items holds the templates grouped under this
    /// one.
    /// </summary>
    public class MsEmailTemplate : MsRegistryItem
    {
        public int EmailId { get; set; }

        [Required(ErrorMessage = "Email Name is required")]
        [StringLength(256, ErrorMessage = "Email Name Max Length is 256")]
        public string Name { get; set; }

        [StringLength(1000, ErrorMessage = "Subject Max Length is 1000")]
        public string Subject { get; set; }
        public string TemplateBodyText { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsBuilderEmail { get; set; }
        public bool IsTestSignOffEmail { get; set; }

        public List<MsEmailTemplate> Items { get; set; } = new List<MsEmailTemplate>();
    }
}
