namespace RalreLia.Shared.Modules.Contacts
{
    /// <summary>
    /// An item a contact is linked to.
    /// </summary>
    public class ContactRelatedItem
    {
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public string Title { get; set; }
        public string ContactType { get; set; }
    }
}
