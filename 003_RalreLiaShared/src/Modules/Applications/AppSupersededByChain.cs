/*
 * Holds one link in a chain of superseding applications: the ids at both ends, the link's
 * position, and the title and display text for each side.
 */
namespace RalreLia.Shared.Modules.Applications
{
    public class AppSupersededByChain
    {
        public int SupersededFrom { get; set; }
        public int SupersededTo { get; set; }
        public int SupersededOrder { get; set; }
        public string SupersededToTitle { get; set; }
        public string SupersededByDisplay { get; set; }
        public string SupersededFromTitle { get; set; }
        public string SupersededFromDisplay { get; set; }
    }
}
