using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// The signed-in user's alert for one event of a module (with an optional sub trigger such as
    /// the process moved into), limited to the items of a saved report data source.
    /// </summary>
    public class MyPrefsEvent : MsRegistryItem
    {
        public int AlertId { get; set; }
        public int EventTriggerId { get; set; }
        public int? SubEventTriggerId { get; set; }
        public MyPrefsAlertScope AlertScope { get; set; }
        public string FilterDataSourceJson { get; set; }
        public bool SendEmail { get; set; }
    }
}
