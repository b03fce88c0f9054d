using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// How queued emails are sent: when the first goes (null for now), the hours the sends are
    /// spread over, whether masks are parsed at send time, and how many days back an identical
    /// email counts as a duplicate. Ids are the items or deployment units the emails are for.
    /// </summary>
    public class EmailOptions
    {
        public List<int> Ids { get; set; } = new List<int>();
        public DateTime? ScheduleSendAt { get; set; }
        public int SpreadOverHours { get; set; }
        public bool JitParsing { get; set; }
        public int DuplicationLookBack { get; set; }

        public EmailOptions()
        {
        }

        public EmailOptions(DateTime? scheduleSendAt, int spreadOverHours, bool jitParsing, int duplicationLookBack)
        {
            ScheduleSendAt = scheduleSendAt;
            SpreadOverHours = spreadOverHours;
            JitParsing = jitParsing;
            DuplicationLookBack = duplicationLookBack;
        }
    }
}
