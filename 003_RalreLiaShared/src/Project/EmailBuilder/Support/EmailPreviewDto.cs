/*
 * Carries an email's JSON content together with email and instance ids and an expiry time.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Support
{
    public class EmailPreviewDto
    {
        public int EmailId { get; set; }
        public int InstanceId { get; set; }
        public DateTime Expiry { get; set; }
        public string? EmailJson { get; set; }
    }
}
